/*
 * Compares two PrintFrame objects by BKName, ignoring case: it returns 0 when the names match and
 * -1 otherwise, and never returns a positive value.
 */
namespace BrisaVia
{
    public class FrameCompare : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object x, object y)
        {
            if (string.Compare((x as PrintFrame).BKName, (y as PrintFrame).BKName, true) == 0)
            {
                return 0;
            }
            else
                return -1;
        }
    }
}
