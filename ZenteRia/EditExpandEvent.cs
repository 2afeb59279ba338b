/*
 * The constructor loads the current EditableEvent and fills six rows from it, two name boxes and
 * one level list per input. The save button copies the edits back onto that same object and
 * serializes it to the file. load and save are static, so other code can read or write the file
 * without opening the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SysaniaCommon;
using ZenteRia.Model.Event;

namespace ZenteRia
{
    /// <summary>
    /// 自定义扩展输入事件: the names and levels of the spare inputs 3 and 4 (EditableEvent), kept
    /// in config/EditableEvent.xml; the defaults stand until they are saved.
    /// </summary>
    public class EditExpandEvent : SimpleDialog
    {
        /// <summary>
        /// The path is rebuilt from configPath on every access.
        /// </summary>
        public static string FileName { get { return Path.Combine(ApplicationFilePath.configPath, "EditableEvent.xml"); } }

        public EditExpandEvent() : base("自定义扩展输入事件")
        {
            EditableEvent value = load();
            TextBox in3 = addRow("备用输入口3动作", new TextBox { Width = 200, Text = value.ExpandInput3Name });
            TextBox out3 = addRow("备用输入口3复位", new TextBox { Width = 200, Text = value.ExpandOutput3Name });
            ComboBox level3 = addRow("备用输入口3事件等级", level(value.ExpandInput3EventType));
            TextBox in4 = addRow("备用输入口4动作", new TextBox { Width = 200, Text = value.ExpandInput4Name });
            TextBox out4 = addRow("备用输入口4复位", new TextBox { Width = 200, Text = value.ExpandOutput4Name });
            ComboBox level4 = addRow("备用输入口4事件等级", level(value.ExpandInput4EventType));
            addButtons("保存", (s, e) =>
            {
                // All four names are required; the level lists need no check here.
                if (string.IsNullOrWhiteSpace(in3.Text) || string.IsNullOrWhiteSpace(out3.Text) || string.IsNullOrWhiteSpace(in4.Text) || string.IsNullOrWhiteSpace(out4.Text))
                {
                    // Returning here leaves the dialog open with the entered text intact.
                    MessageBox.Show(this, "请输入事件名称");
                    return;
                }
                value.ExpandInput3Name = in3.Text;
                value.ExpandOutput3Name = out3.Text;
                value.ExpandInput3EventType = (EventLevel)level3.SelectedItem;
                value.ExpandInput4Name = in4.Text;
                value.ExpandOutput4Name = out4.Text;
                value.ExpandInput4EventType = (EventLevel)level4.SelectedItem;
                save(value);
                // Close is reached only after save returns. If writing the file throws, the
                // exception leaves the handler and the dialog stays open.
                Close();
            });
        }

        private static ComboBox level(EventLevel value)
        {
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
            // The list items stay EventLevel values and only their display text comes from
            // EnumToString, so SelectedItem can be cast back to EventLevel on save.
            box.Format += (s, e) => e.Value = EnumToString.GetName((EventLevel)e.ListItem);
            box.Items.AddRange(new object[] { EventLevel.EmergencyEvent, EventLevel.ImportantEvent, EventLevel.GeneralEvent });
            // Selection matches the boxed enum by value. A level outside the three listed items
            // leaves nothing selected.
            box.SelectedItem = value;
            return box;
        }

        public static EditableEvent load()
        {
            // A file that exists is used as deserialized, without InitDefault. Only a missing file
            // falls back to defaults, and deserialization errors propagate to the caller.
            if (File.Exists(FileName))
            {
                using (FileStream stream = File.OpenRead(FileName))
                    return (EditableEvent)new XmlSerializer(typeof(EditableEvent)).Deserialize(stream);
            }
            EditableEvent value = new EditableEvent();
            value.InitDefault();
            return value;
        }

        public static void save(EditableEvent value)
        {
            // File.Create truncates any existing file, so the XML is fully replaced rather than
            // merged.
            using (FileStream stream = File.Create(FileName))
                new XmlSerializer(typeof(EditableEvent)).Serialize(stream, value);
        }
    }
}
