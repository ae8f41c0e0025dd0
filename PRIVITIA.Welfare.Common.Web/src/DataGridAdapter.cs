/*
 * Copies edited values from the rows of a DataGrid back into a StateList built over the grid's
 * data source. Before DoTransfer runs, each column index is set up either with a delegate or with
 * a control-ID and property-name binding. DoTransfer visits every cell of every row. A registered
 * delegate takes precedence for its column. Otherwise, template columns with a binding read their
 * control through GetValue and write to the item through DataBinder.BindToItem. A grid row is
 * matched to a list entry by its DataSetIndex position in RawList.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;


namespace PRIVITIA.Welfare.Common.Web
{
    public class DataGridAdapter<T> where T : new()
    {
        #region Delegate definition
        /// <summary>
        /// The handler receives TransferArgs filled in by DelegateTransfer. Setting Valid to false
        /// stops the remaining columns of that row.
        /// </summary>
        public delegate void TransferDelegate(object sender, TransferArgs<T> args);
        #endregion

        #region Constructor
        public DataGridAdapter()
        {
            // The two maps are separate, so one index can appear in both. In that case DoTransfer
            // uses only the delegate.
            this._delegates = new Dictionary<int, TransferDelegate>();
            this._columnBindings = new Dictionary<int, KeyValuePair<string, string>>();
        }
        #endregion

        #region Methods

        public void RegisterTransfer(int columnIndex, TransferDelegate transferDelegate)
        {
            // A duplicate index throws ArgumentException, and there is no way to replace an entry
            // that is already registered.
            if (_delegates.ContainsKey(columnIndex))
                throw new ArgumentException("Transfer for given index already registered");

            _delegates.Add(columnIndex, transferDelegate);
        }

        public void RegisterTransfer(int columnIndex, string controlId, string itemName)
        {
            if (_columnBindings.ContainsKey(columnIndex))
                throw new ArgumentException("Transfer for given index already registered");

            // Key holds the control ID to look for in the cell, and Value holds the property name
            // on T.
            _columnBindings.Add(columnIndex, new KeyValuePair<string, string>(controlId, itemName));
        }

        public StateList<T> DoTransfer(IEnumerable<T> dataSource, DataGrid dataGrid)
        {
            // The returned list wraps dataSource. Transferred values are written into its items,
            // and changed ones are marked Modified.
            StateList<T> list = new StateList<T>(dataSource);
            foreach (DataGridItem item in dataGrid.Items)
            {
                for (int colIx = 0; colIx < item.Cells.Count; ++colIx)
                {
                    // The delegate is checked first. Columns[colIx] is indexed with the cell
                    // position, which assumes that cells and columns line up one to one.
                    if (_delegates.ContainsKey(colIx))
                    {
                        TransferArgs<T> args = DelegateTransfer(list, item.Cells[colIx], dataGrid, colIx,
                                                                item.DataSetIndex);
                        // The break leaves only this row's column loop. Columns already
                        // transferred for the row stay written, and the next row is still
                        // processed.
                        if (!args.Valid) break;
                    }
                    else if (dataGrid.Columns[colIx] is TemplateColumn && _columnBindings.ContainsKey(colIx))
                        TransferItem(list, item.Cells[colIx], dataGrid, colIx, item.DataSetIndex);
                }
            }
            return list;
        }

        private void TransferItem(StateList<T> stateList, TableCell cell, DataGrid dataGrid, int colIx, int rowIx)
        {
            // rowIx is the DataSetIndex, meaning the position in the whole data source rather than
            // the visible row. If it is beyond the list, stateItem stays null.
            StateListItem<T> stateItem = null;
            int i = 0;
            foreach (StateListItem<T> item in stateList.RawList)
            {
                if (i == rowIx)
                {
                    stateItem = item;
                    break;
                }
                i++;
            }

            // This lookup cannot miss, because DoTransfer calls this method only after ContainsKey
            // succeeds.
            KeyValuePair<string, string> bindingInfo = _columnBindings[colIx];

            foreach (System.Web.UI.Control control in cell.Controls)
            {
                // Only the first control with the matching ID is bound. If no control matches, the
                // cell is skipped without any error.
                if (control.ID == bindingInfo.Key)
                {
                    try
                    {
                        // GetValue throws NotSupportedException for unknown control types, and
                        // that exception is not caught here.
                        DataBinder<T>.BindToItem(GetValue(control), bindingInfo.Value, stateItem);
                        break;
                    }
                    catch (FormatException)
                    {
                        // Only FormatException is wrapped, so an OverflowException passes through
                        // unchanged. For example, "abc" in an Int32 column 2 of row 5 gives
                        // "Column 2 in row 5 contains an invalid value".
                        string errString = "Column " + colIx.ToString() + " in row " + rowIx.ToString() + " contains an invalid value";
                        throw new TransferException(errString, (DataGridItem)cell.Parent, colIx, rowIx);
                    }
                }
            }
        }

        private TransferArgs<T> DelegateTransfer(StateList<T> stateList, TableCell cell, DataGrid dataGrid, int colIx, int rowIx)
        {
            TransferArgs<T> newArgs = new TransferArgs<T>();

            DataGridColumn dataColumn = dataGrid.Columns[colIx];

            StateListItem<T> stateItem = null;
            int i = 0;
            foreach (StateListItem<T> item in stateList.RawList)
            {
                if (i == rowIx)
                {
                    stateItem = item;
                    break;
                }
                i++;
            }

            newArgs.ColumnIndex = colIx;
            newArgs.ItemIndex = rowIx;
            newArgs.StateListItem = stateItem;
            newArgs.ColumnType = dataColumn.GetType();
            newArgs.Controls = cell.Controls;
            // The handler runs synchronously and may change newArgs. DoTransfer reads Valid from
            // it afterwards.
            _delegates[colIx].Invoke(this, newArgs);

            return newArgs;
        }

        /// <summary>
        /// Retrieve the value held by a control in a datagrid cell.
        /// </summary>
        /// <param name="control">Control in a datagrid cell</param>
        private object GetValue(System.Web.UI.Control control)
        {
            // Text and list controls return strings, and check controls return a bool. BindToItem
            // then converts either to the property type.
            if (control is TextBox)
                return ((TextBox)control).Text;
            else if (control is Label)
                return ((Label)control).Text;
            else if (control is CheckBox)
                return ((CheckBox)control).Checked;
            else if (control is RadioButton)
                return ((RadioButton)control).Checked;
            else if (control is DropDownList)
                return ((DropDownList)control).SelectedValue;
            else if (control is ListBox)
                return ((ListBox)control).SelectedValue;
            else
            {
                throw new NotSupportedException("Controls of type " + control.GetType().ToString() + " isn't supported");
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Transfer handlers, keyed by column index.
        /// </summary>
        private Dictionary<int, TransferDelegate> _delegates;
        /// <summary>
        /// Control-ID and property-name bindings, keyed by column index.
        /// </summary>
        private Dictionary<int, KeyValuePair<string, string>> _columnBindings;
        #endregion
    }
}
