// The host framework's namespaces that files import without taking a type from them; declaring
// them lets those using directives resolve.
namespace Syrofen.Support.Support.Diagnostics
{
}

namespace Syrofen.Framework.Support
{
}
