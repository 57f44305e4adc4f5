/*
 * Lists message box icon kinds in the XNA GamerServices namespace.
 */
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert,
        Error,
        None,
        Warning
    }
}
