/*
 * A screen shown beside its parent screen in the shell.
 */
namespace Zalvodor.Framework
{
    public interface IChildScreen
    {
    }
}
