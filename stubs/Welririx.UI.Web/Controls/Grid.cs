// Stand-in for the framework's grid (Welririx.UI.Web.Controls): columns from markup or code, rows
// bound by column ID from a DataTable, row selection posted back, and the GridState a rule reads.
namespace Welririx.UI.Web.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Web.UI;
    using Welririx.Core;

    public class GridColumn : WControl
    {
        public GridColumn()
        {
        }

        public GridColumn(string p_ID, string p_HeaderText)
        {
            ID = p_ID;
            HeaderText = p_HeaderText;
        }

        public string HeaderText
        {
            get { return Get("HeaderText", ""); }
            set { Set("HeaderText", value); }
        }

        public EditBox.TextFormats Format
        {
            get { return Get("Format", EditBox.TextFormats.Default); }
            set { Set("Format", value); }
        }

        /// <summary>Applet a click on the cell opens with the value of ZoomColumn.</summary>
        public string Zoom
        {
            get { return Get("Zoom", ""); }
            set { Set("Zoom", value); }
        }

        public string ZoomColumn
        {
            get { return Get("ZoomColumn", ""); }
            set { Set("ZoomColumn", value); }
        }

        public bool HideAlways
        {
            get { return Get("HideAlways", false); }
            set { Set("HideAlways", value); }
        }

        /// <summary>Path of the value the column shows; the column ID when not set.</summary>
        public string Bind
        {
            get { return Get("Bind", ID); }
            set { Set("Bind", value); }
        }

        public override bool Visible
        {
            get { return Get("Visible", true); }
            set { Set("Visible", value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
        }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> m_Columns;

        internal GridColumnCollection(List<GridColumn> p_Columns)
        {
            m_Columns = p_Columns;
        }

        public int Count
        {
            get { return m_Columns.Count; }
        }

        public GridColumn this[string p_ID]
        {
            get { return m_Columns.FirstOrDefault(c => c.ID == p_ID); }
        }

        public GridColumn this[int p_Index]
        {
            get { return m_Columns[p_Index]; }
        }

        public void Add(GridColumn p_Column)
        {
            m_Columns.Add(p_Column);
        }

        public IEnumerator<GridColumn> GetEnumerator()
        {
            return m_Columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Grid : WControl
    {
        public GridColumnCollection Columns
        {
            get
            {
                List<GridColumn> l_Columns = Get<List<GridColumn>>("Columns", null);
                if (l_Columns == null)
                {
                    l_Columns = Controls.OfType<GridColumn>().ToList();
                    Set("Columns", l_Columns);
                }
                return new GridColumnCollection(l_Columns);
            }
        }

        public bool FollowsRightEdge
        {
            get { return Get("FollowsRightEdge", false); }
            set { Set("FollowsRightEdge", value); }
        }

        public string AddRuleId
        {
            get { return Get("AddRuleId", ""); }
            set { Set("AddRuleId", value); }
        }

        public string EditRuleId
        {
            get { return Get("EditRuleId", ""); }
            set { Set("EditRuleId", value); }
        }

        public string DeleteRuleId
        {
            get { return Get("DeleteRuleId", ""); }
            set { Set("DeleteRuleId", value); }
        }

        /// <summary>The rule of a double click on a row (here a row's "Select" link).</summary>
        public string DblClickRuleId
        {
            get { return Get("DblClickRuleId", ""); }
            set { Set("DblClickRuleId", value); }
        }

        internal List<object> DeletedKeys
        {
            get { return Get("DeletedKeys", new List<object>()); }
            set { Set("DeletedKeys", value); }
        }

        /// <summary>
        /// "add" raises the add rule; "edit|row", "delete|row" and "dblclick|row" select the row
        /// first (delete also records its key) and raise the rule with the row's key.
        /// </summary>
        internal override string GetRule(string p_Argument)
        {
            string[] l_Parts = (p_Argument ?? "").Split('|');
            if (l_Parts[0] == "add") return AddRuleId;
            if (l_Parts.Length < 2 || Data == null) return ClickRuleId;
            int l_Row = Converter.CastToInt(l_Parts[1]);
            SelectedIndexes = new List<int> { l_Row };
            object l_Key = KeyColumn != "" && Data.Columns.Contains(KeyColumn) && l_Row < Data.Rows.Count ? Data.Rows[l_Row][KeyColumn] : l_Row;
            RuleArgument = l_Key;
            if (l_Parts[0] == "delete")
            {
                DeletedKeys = new List<object> { l_Key };
                return DeleteRuleId;
            }
            return l_Parts[0] == "edit" ? EditRuleId : DblClickRuleId;
        }

        /// <summary>The value a row rule is called with: the row's key.</summary>
        internal object RuleArgument { get; private set; }

        public bool CanAdd
        {
            get { return Get("CanAdd", false); }
            set { Set("CanAdd", value); }
        }

        public bool CanEdit
        {
            get { return Get("CanEdit", false); }
            set { Set("CanEdit", value); }
        }

        public bool CanDelete
        {
            get { return Get("CanDelete", false); }
            set { Set("CanDelete", value); }
        }

        /// <summary>A click on a zoom cell ("zoom|column|row"): opens the column's applet with the zoom column's value.</summary>
        internal Result Zoom(VisualApplet p_Applet, string p_Argument)
        {
            string[] l_Parts = p_Argument.Split('|');
            GridColumn l_Column = Columns[l_Parts[1]];
            int l_Row = Converter.CastToInt(l_Parts[2]);
            if (l_Column == null || Data == null || l_Row >= Data.Rows.Count) return Result.Success;
            object l_Value = Data.Rows[l_Row][l_Column.ZoomColumn == "" ? l_Column.Bind : l_Column.ZoomColumn];
            return p_Applet.CallChildApplet(l_Column.Zoom, null, l_Value);
        }

        /// <summary>Rows are chosen with check boxes, several at a time.</summary>
        public bool MultiSelect
        {
            get { return Get("MultiSelect", false); }
            set { Set("MultiSelect", value); }
        }

        public string KeyColumn
        {
            get { return Get("KeyColumn", ""); }
            set { Set("KeyColumn", value); }
        }

        public string SortColumn
        {
            get { return Get("SortColumn", ""); }
            set { Set("SortColumn", value); }
        }

        public bool SortAscending
        {
            get { return Get("SortAscending", true); }
            set { Set("SortAscending", value); }
        }

        /// <summary>The rows shown.</summary>
        public DataTable Data
        {
            get { return Get<DataTable>("Data", null); }
        }

        internal List<int> SelectedIndexes
        {
            get { return Get("Selected", new List<int>()); }
            set { Set("Selected", value); }
        }

        public Result AddData(DataTable p_Data)
        {
            return AddData(p_Data, false);
        }

        public Result AddData(DataTable p_Data, bool p_Append)
        {
            DataTable l_Data = p_Append && Data != null ? Data : p_Data.Clone();
            if (p_Append && Data != null) l_Data.Merge(p_Data, false, MissingSchemaAction.Add);
            else l_Data.Merge(p_Data);
            Set("Data", l_Data);
            SelectedIndexes = new List<int>();
            return Result.Success;
        }

        internal override void LoadPosted(NameValueCollection p_Form)
        {
            string[] l_Selected = p_Form.GetValues(UniqueID + "$sel");
            SelectedIndexes = l_Selected == null ? new List<int>() : l_Selected.Select(Converter.CastToInt).ToList();
        }

        internal override object GetValue()
        {
            return new GridState(this);
        }

        /// <summary>Rows in the order they are shown, each with its index in the data.</summary>
        internal IEnumerable<KeyValuePair<int, DataRow>> ShownRows()
        {
            DataTable l_Data = Data;
            if (l_Data == null) return new KeyValuePair<int, DataRow>[0];
            IEnumerable<KeyValuePair<int, DataRow>> l_Rows = l_Data.Rows.Cast<DataRow>().Select((r, i) => new KeyValuePair<int, DataRow>(i, r));
            if (SortColumn != "" && l_Data.Columns.Contains(SortColumn))
            {
                l_Rows = SortAscending ? l_Rows.OrderBy(r => r.Value[SortColumn] as IComparable) : l_Rows.OrderByDescending(r => r.Value[SortColumn] as IComparable);
            }
            return l_Rows.ToList();
        }

        internal static string CellText(object p_Value)
        {
            if (p_Value is DateTime)
            {
                DateTime l_Date = (DateTime)p_Value;
                return l_Date == DateTime.MinValue ? "" : l_Date.ToString(l_Date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
            return Converter.CastToString(p_Value);
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            GridColumn[] l_Columns = Columns.Where(c => c.Visible && !c.HideAlways).ToArray();
            p_Writer.Write("<table class=\"wGrid\" id=\"" + ClientID + "\"><tr><th></th>");
            foreach (GridColumn l_Column in l_Columns) p_Writer.Write("<th>" + Encode(l_Column.HeaderText) + "</th>");
            p_Writer.Write("</tr>");
            List<int> l_Selected = SelectedIndexes;
            foreach (KeyValuePair<int, DataRow> l_Row in ShownRows())
            {
                p_Writer.Write("<tr><td><input type=\"" + (MultiSelect ? "checkbox" : "radio") + "\" name=\"" + UniqueID + "$sel\" value=\"" + l_Row.Key + "\"" + (l_Selected.Contains(l_Row.Key) ? " checked" : "") + "/></td>");
                foreach (GridColumn l_Column in l_Columns)
                {
                    object l_Value = l_Row.Value.Table.Columns.Contains(l_Column.Bind) ? l_Row.Value[l_Column.Bind] : null;
                    string l_Text = Encode(CellText(l_Value));
                    p_Writer.Write("<td>" + (l_Column.Zoom != "" && l_Text != "" ? EventButton("zoom|" + l_Column.ID + "|" + l_Row.Key, l_Text, "wLink") : l_Text) + "</td>");
                }
                if (CanEdit && EditRuleId != "") p_Writer.Write("<td>" + EventButton("edit|" + l_Row.Key, "Edit", "wLink") + "</td>");
                if (CanDelete && DeleteRuleId != "") p_Writer.Write("<td>" + EventButton("delete|" + l_Row.Key, "Remove", "wLink") + "</td>");
                if (DblClickRuleId != "") p_Writer.Write("<td>" + EventButton("dblclick|" + l_Row.Key, "Select", "wLink") + "</td>");
                p_Writer.Write("</tr>");
            }
            p_Writer.Write("</table>");
            if (CanAdd && AddRuleId != "") p_Writer.Write(EventButton("add", "Add", "wLink"));
        }
    }

    /// <summary>What a rule reads of a grid: its rows, the selected ones with their cells, the keys deleted; changes go to the grid.</summary>
    public class GridState
    {
        private readonly Grid m_Grid;

        public GridState(Grid p_Grid)
        {
            m_Grid = p_Grid;
            SelectedRows = new List<GridRow>();
            DataTable l_Data = p_Grid.Data;
            if (l_Data == null) return;
            foreach (int l_Index in p_Grid.SelectedIndexes.Where(i => i >= 0 && i < l_Data.Rows.Count))
            {
                SelectedRows.Add(new GridRow(p_Grid, l_Data.Rows[l_Index]));
            }
        }

        public List<GridRow> SelectedRows { get; private set; }

        /// <summary>The grid's rows.</summary>
        public DataView Data
        {
            get { return new DataView(m_Grid.Data ?? new DataTable()); }
        }

        /// <summary>Keys of the rows the user removed with the grid's delete.</summary>
        public List<object> DeletedKeys
        {
            get { return m_Grid.DeletedKeys; }
        }

        /// <summary>Makes a row of the grid's data the selected one.</summary>
        public void SelectRow(DataRow p_Row, bool p_Selected)
        {
            int l_Index = m_Grid.Data == null ? -1 : m_Grid.Data.Rows.IndexOf(p_Row);
            m_Grid.SelectedIndexes = p_Selected && l_Index >= 0 ? new List<int> { l_Index } : new List<int>();
            SelectedRows = new GridState(m_Grid).SelectedRows;
        }

        public Result ClearData()
        {
            if (m_Grid.Data != null) m_Grid.Data.Rows.Clear();
            return Result.Success;
        }

        public Result AddData(DataTable p_Data, bool p_Append)
        {
            return m_Grid.AddData(p_Data, p_Append);
        }

        public Result Refresh(bool p_KeepSelection)
        {
            return Result.Success;
        }

        public class GridRow
        {
            internal GridRow(Grid p_Grid, DataRow p_Row)
            {
                Cells = new CellCollection();
                foreach (GridColumn l_Column in p_Grid.Columns)
                {
                    Cells.Add(new GridCell(l_Column, p_Row.Table.Columns.Contains(l_Column.Bind) ? p_Row[l_Column.Bind] : null));
                }
            }

            public CellCollection Cells { get; private set; }
        }

        public class CellCollection : List<GridCell>
        {
            public GridCell this[string p_ID]
            {
                get { return this.FirstOrDefault(c => c.Column.ID == p_ID || c.Column.Bind == p_ID); }
            }
        }

        public class GridCell
        {
            internal GridCell(GridColumn p_Column, object p_Value)
            {
                Column = p_Column;
                Value = p_Value is DBNull ? null : p_Value;
            }

            public GridColumn Column { get; private set; }
            public object Value { get; private set; }
        }
    }
}
