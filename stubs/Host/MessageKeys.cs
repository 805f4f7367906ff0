// Stand-in for the host application's message keys (Syrofen.Support.User): the keys of the
// texts that user notifications show. A key's name is its text key.
namespace Syrofen.Support.User
{
	public enum MessageKeys
	{
		HammerNodeTypeNotation = 1,
		Hammer_CON_INCOMPLETE_ADVISORY = 2
	}
}
