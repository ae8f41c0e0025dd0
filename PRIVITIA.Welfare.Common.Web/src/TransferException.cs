/*
 * Holds the parameters for one transfer step, with both indexes starting at -1 and Valid starting
 * true, plus an exception that keeps the DataGridItem, column and row it was given and exposes
 * them read-only.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PRIVITIA.Welfare.Common.Web
{
    public class TransferArgs<T> where T : new()
    {
        public ControlCollection Controls;
        /// <summary>
        /// Starts as the type of the Type.Missing value, System.Reflection.Missing, rather than
        /// null.
        /// </summary>
        public Type ColumnType = Type.Missing.GetType();
        /// <summary>
        /// Both indexes start at -1, outside any zero-based position, until a caller assigns them.
        /// </summary>
        public int ColumnIndex = -1;
        public int ItemIndex = -1;
        public StateListItem<T> StateListItem;
        public bool Valid = true;
    }

    public class TransferException : Exception
    {
        DataGridItem _item;
        int _column, _row;

        public DataGridItem Item
        {
            get { return _item; }
        }

        public int Column
        {
            get { return _column; }
        }

        public int Row
        {
            get { return _row; }
        }

        public TransferException(string message, DataGridItem item, int column, int row)
            : base(message)
        {
            _item = item;
            _column = column;
            _row = row;
        }
    }
}
