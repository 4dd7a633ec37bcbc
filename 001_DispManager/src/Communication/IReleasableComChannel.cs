/*
 * Extends IComChannel with a Release method that gives the channel up.
 */
namespace DispManager.Communication
{
    public interface IReleasableComChannel : IComChannel
    {
        void Release();
    }
}
