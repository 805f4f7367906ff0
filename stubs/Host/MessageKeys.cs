// Stand-in for the host application's message keys (Syrofen.Support.User): the keys of the
// texts that user notifications show. A key's name is its text key; the engine's messages use
// the keys 45000 and up (45000 plus the engine's message code), which have no names here.
namespace Syrofen.Support.User
{
	public enum MessageKeys
	{
		HammerNodeTypeNotation = 1,
		Hammer_CON_INCOMPLETE_ADVISORY = 2,
		HammerValidationError = 3,
		Hammer_PermissionMaximumPipeCountReached = 4,
		HammerAndWgPermissionFailure = 5
	}
}
