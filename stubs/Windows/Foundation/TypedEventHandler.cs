// Stand-in for the Windows Runtime's TypedEventHandler (Windows shell toast notifications): a plain delegate here.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
