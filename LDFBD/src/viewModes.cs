/*
 * Two enums: the view modes LD and LD_IL, and comment placements.
 */
namespace plcsim.LDFBD
{
    public enum viewModes
    {
        LD,
        LD_IL
    }
    public enum viewCommentModes
    {
        None,
        Top,
        Right
    }
}
