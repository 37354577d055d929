using System;
using System.Windows.Forms;

namespace Zennetia.Tdc
{
    /// <summary>
    /// A list view whose FillColumnIndex column takes up the width the other columns leave, but
    /// no less than FillColumnMinimumWidth. With FillColumnAfterColumnResize it fills again after
    /// the user resizes a column. It shows its items in columns (Details view) unless told
    /// otherwise.
    /// </summary>
    public class ListViewFillColumn : ListView
    {
        private int fillColumnIndex = -1;
        private bool filling;

        public ListViewFillColumn()
        {
            View = View.Details;
        }

        public int FillColumnIndex
        {
            get { return fillColumnIndex; }
            set
            {
                fillColumnIndex = value;
                FillColumn();
            }
        }

        public int FillColumnMinimumWidth { get; set; }

        public bool FillColumnAfterColumnResize { get; set; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FillColumn();
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (FillColumnAfterColumnResize && e.ColumnIndex != fillColumnIndex)
            {
                FillColumn();
            }
        }

        private void FillColumn()
        {
            if (filling || fillColumnIndex < 0 || fillColumnIndex >= Columns.Count)
            {
                return;
            }
            filling = true;
            int width = ClientSize.Width;
            foreach (ColumnHeader column in Columns)
            {
                if (column.Index != fillColumnIndex)
                {
                    width -= column.Width;
                }
            }
            Columns[fillColumnIndex].Width = Math.Max(width, FillColumnMinimumWidth);
            filling = false;
        }
    }
}
