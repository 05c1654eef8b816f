/*
 * Declares a pair of calls that take an Editor: begin edit, end edit.
 */
namespace plcsim.LDFBD
{
    public interface ldfbd_edit_extension
    {
        void beginEdit(Editor newEdit);
        void endEdit(Editor newEdit);
        
    }
}
