/*
 * An automatic arrangement order on a logical page. AutoArrangeBase implements it; its callers
 * hold AutoArrangeBase itself, so no member is called through this type.
 */
namespace Elp.Command.AutoArrange
{
    public interface IArrangeOrder
    {
    }
}
