/*
 * Walks rows upward from the second-last, comparing each cell's text with the same column in the
 * row below; on a match the lower cell is hidden and the upper one spans it.
 */
using System.Web.UI.WebControls;

/// <summary>Groups a grid's rows: equal cells of adjacent rows become one cell that spans them.</summary>
public static class GridDecorator
{
    public static void MergeRows(GridView gridView)
    {
        for (int rowIndex = gridView.Rows.Count - 2; rowIndex >= 0; rowIndex--)
        {
            GridViewRow row = gridView.Rows[rowIndex];
            GridViewRow previousRow = gridView.Rows[rowIndex + 1];
            for (int cellCount = 0; cellCount < row.Cells.Count; cellCount++)
            {
                if (row.Cells[cellCount].Text == previousRow.Cells[cellCount].Text)
                {
                    // With "A" in column 0 of rows 0 to 2, row 1 gets RowSpan 2; then row 0 sees 2
                    // below and gets 3.
                    row.Cells[cellCount].RowSpan = previousRow.Cells[cellCount].RowSpan < 2 ? 2 : previousRow.Cells[cellCount].RowSpan + 1;
                    previousRow.Cells[cellCount].Visible = false;
                }
            }
        }
    }
}
