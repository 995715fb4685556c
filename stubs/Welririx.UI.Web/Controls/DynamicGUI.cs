// Stand-in for the framework's DynamicGUI (Welririx.UI.Web.Controls): builds controls into a group
// area at run time. It keeps a current parent (the root, or a group area or text template added
// before); a control given a column and row is placed there, any other is appended as a new row,
// or, inside a text template, fills its next {n}.
namespace Welririx.UI.Web.Controls
{
    using System.Web.UI;
    using Welririx.Core;

    public class DynamicGUI
    {
        public enum ControlAlignment
        {
            AlignLeftDefault,
            Left,
        }

        public enum TextCase
        {
            Default,
        }

        private readonly GroupArea m_Root;
        private Control m_Parent;

        public DynamicGUI(GroupArea p_Root)
        {
            m_Root = p_Root;
            m_Parent = p_Root;
        }

        public void SetToDefaultParent()
        {
            m_Parent = m_Root;
        }

        /// <summary>Makes the group area or text template of that ID, added before, the current parent.</summary>
        public void SetParent(string p_ID)
        {
            Control l_Parent = Find(m_Root, p_ID);
            if (l_Parent != null) m_Parent = l_Parent;
        }

        private static Control Find(Control p_Root, string p_ID)
        {
            foreach (Control l_Child in p_Root.Controls)
            {
                if (l_Child.ID == p_ID) return l_Child;
                Control l_Found = Find(l_Child, p_ID);
                if (l_Found != null) return l_Found;
            }
            return null;
        }

        private Result Add(Control p_Control, int p_Column, int p_Row)
        {
            GroupArea l_Group = m_Parent as GroupArea;
            if (l_Group == null) m_Parent.Controls.Add(p_Control);
            else if (p_Column < 0) l_Group.PositionedControls.AddControlRow(p_Control);
            else l_Group.PositionedControls.AddAtPosition(p_Control, p_Column, p_Row);
            return Result.Success;
        }

        public Result AddGroupArea(GroupArea p_GroupArea)
        {
            return Add(p_GroupArea, -1, 0);
        }

        public Result AddGroupArea(string p_ID, ControlAlignment p_Alignment, bool p_Indent)
        {
            return Add(new GroupArea { ID = p_ID, IndentAutoLayout = p_Indent }, -1, 0);
        }

        public Result AddUserContrlContainer(UserControlContainer p_Container)
        {
            return Add(p_Container, -1, 0);
        }

        public Result AddTextTemplate(string p_ID, string p_Template, int p_Width, bool p_Wrap)
        {
            return Add(new TextTemplate { ID = p_ID, Template = p_Template, Width = p_Width }, -1, 0);
        }

        public Result AddTextTemplate(string p_ID, string p_Template, int p_Width, bool p_Wrap, int p_Column, int p_Row)
        {
            return Add(new TextTemplate { ID = p_ID, Template = p_Template, Width = p_Width }, p_Column, p_Row);
        }

        public Result AddLabel(string p_ID, string p_Text)
        {
            return Add(new Label { ID = p_ID, Text = p_Text }, -1, 0);
        }

        /// <summary>A label with a click rule, appended (or filling the template's next value).</summary>
        public Result AddLabel(string p_ID, string p_Text, string p_ClickRuleId, bool p_IsLink, ControlAlignment p_Alignment, bool p_Wrap, int p_Width, string p_ToolTip, bool p_Visible)
        {
            return Add(new Label { ID = p_ID, Text = p_Text, ClickRuleId = p_ClickRuleId, ToolTip = p_ToolTip, Visible = p_Visible }, -1, 0);
        }

        /// <summary>A label placed at a column and row; its text is HTML when asked, its tip the exact figure a rounded text shows.</summary>
        public Result AddLabel(string p_ID, string p_Text, bool p_SetInnerHtml, string p_ToolTip, string p_ClickRuleId, bool p_Visible, int p_Width, int p_Column, int p_Row)
        {
            return Add(new Label { ID = p_ID, Text = p_Text, SetInnerHtml = p_SetInnerHtml, ClickRuleId = p_ClickRuleId, ToolTip = p_ToolTip, Visible = p_Visible, Width = p_Width }, p_Column, p_Row);
        }

        public Result AddEditBox(string p_ID, string p_Text, bool p_Required, TextCase p_Case, string p_Moniker, string p_Bind, EditBox.TextFormats p_Format, bool p_Enabled, bool p_Visible, int p_Width,
            string p_Maximum, string p_Minimum, string p_TextChangedRule, string p_LabelText, string p_LabelTip, string p_ToolTip, int p_TabIndex, bool p_HasPopupButton, int p_DecimalPlaces, int p_Column, int p_Row)
        {
            return AddEditBox(p_ID, p_Text, p_Required, 0, p_Moniker, p_Bind, p_Format, p_Enabled, p_Visible, p_Width, p_Maximum, p_Minimum, p_TextChangedRule, p_LabelText, p_LabelTip, p_ToolTip, p_TabIndex, p_HasPopupButton, p_DecimalPlaces, p_Column, p_Row);
        }

        public Result AddEditBox(string p_ID, string p_Text, bool p_Required, int p_MaxLength, string p_Moniker, string p_Bind, EditBox.TextFormats p_Format, bool p_Enabled, bool p_Visible, int p_Width,
            string p_Maximum, string p_Minimum, string p_TextChangedRule, string p_LabelText, string p_LabelTip, string p_ToolTip, int p_TabIndex, bool p_HasPopupButton, int p_DecimalPlaces, int p_Column, int p_Row)
        {
            EditBox l_EditBox = new EditBox
            {
                ID = p_ID, Text = p_Text, Required = p_Required, MaxLength = p_MaxLength, Moniker = p_Moniker, Bind = p_Bind, FormatType = p_Format,
                Enabled = p_Enabled, Visible = p_Visible, Width = p_Width, RangeMinValid = p_Minimum, RangeMaxValid = p_Maximum, OnTextChangedRule = p_TextChangedRule,
                LabelText = p_LabelText, LabelTip = p_LabelTip, ToolTip = p_ToolTip, HasPopupButton = p_HasPopupButton, DecimalPlaces = p_DecimalPlaces,
            };
            return Add(l_EditBox, p_Column, p_Row);
        }
    }
}
