using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Common;
using CustomScale.Business.Common.SystemManage.SystemClass;
using CustomScale.Business.CustomModel;

namespace CustomScale.Business.SystemConfig
{
    /// <summary>
    /// 工厂设置: one tab per setting group (a line), one row per item. Items of Type "bool" are
    /// check boxes, the others numbers. Saving hands the values of the shown tab, keyed by client
    /// handle, to SaveBoolenValue and SaveDoubleValue; choosing a tab raises TagSelected so the
    /// owner can read the current values into it.
    /// </summary>
    public class FactoryConfigBase : Window
    {
        public delegate void SaveBoolenValueEventArgs(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, bool> dicValue);
        public delegate void SaveDoubleValueEventArgs(int LineNo, SystemSettingTypeEnum SystemSettingType, Dictionary<int, double> dicValue);
        public delegate void TagSelectedEventArgs(int LineNo, SystemSettingTypeEnum SystemSettingType);

        public event SaveBoolenValueEventArgs SaveBoolenValue;
        public event SaveDoubleValueEventArgs SaveDoubleValue;
        public event TagSelectedEventArgs TagSelected;

        protected readonly List<SystemSettingGroup> groups;
        protected readonly SystemSetting systemSetting;
        protected readonly string language;
        protected SystemSettingTypeEnum settingType = SystemSettingTypeEnum.MachineParam;
        protected readonly TabControl tabs = new TabControl();
        protected readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        /// <summary>
        /// For each tab, this holds every item paired with its editor, in display order. Save reads
        /// only the entry of the selected tab.
        /// </summary>
        private readonly Dictionary<TabItem, List<Tuple<SystemSettingItem, Control>>> editors = new Dictionary<TabItem, List<Tuple<SystemSettingItem, Control>>>();

        public FactoryConfigBase(List<SystemSettingGroup> groups, string Lanaguage, SystemSetting systemSetting)
        {
            // A null group list gives a window with no tabs.
            this.groups = groups ?? new List<SystemSettingGroup>();
            this.language = Lanaguage;
            this.systemSetting = systemSetting;
            Width = 640; Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            foreach (SystemSettingGroup group in this.groups)
            {
                var rows = new List<Tuple<SystemSettingItem, Control>>();
                var panel = new StackPanel();
                // A group with no item list gets an empty tab.
                foreach (SystemSettingItem item in group.ListItems ?? new List<SystemSettingItem>())
                {
                    // Type must equal "bool" exactly, case included, to get a check box; any other
                    // type gets a text box. A null value shows as unchecked or as 0.
                    Control editor = item.Type == "bool"
                        ? (Control)new CheckBox { IsChecked = Convert.ToBoolean(item.Value ?? false) }
                        : new TextBox { Width = 120, Text = Convert.ToString(item.Value ?? 0, CultureInfo.InvariantCulture) };
                    var row = new DockPanel { Margin = new Thickness(4) };
                    // The editor is docked right and added before the name, so the name, as last
                    // child, fills the remaining width.
                    DockPanel.SetDock(editor, Dock.Right);
                    row.Children.Add(editor);
                    row.Children.Add(new TextBlock { Text = item.Name });
                    panel.Children.Add(row);
                    rows.Add(Tuple.Create(item, editor));
                }
                // Tag holds group.LineNo. TagSelected and Save unbox it with (int), so LineNo must
                // be an int.
                var tab = new TabItem { Header = group.Name, Tag = group.LineNo, Content = new ScrollViewer { Content = panel } };
                editors[tab] = rows;
                tabs.Items.Add(tab);
            }
            tabs.SelectionChanged += (s, e) =>
            {
                var tab = tabs.SelectedItem as TabItem;
                // SelectionChanged bubbles up from any selector control inside a tab. Checking
                // OriginalSource makes sure only a tab change raises TagSelected.
                if (e.OriginalSource == tabs && tab != null && TagSelected != null) TagSelected((int)tab.Tag, settingType);
            };
            var save = new Button { Content = "保存", Width = 80, Margin = new Thickness(4) };
            save.Click += (s, e) => Save();
            buttons.Children.Add(save);
            var dock = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            dock.Children.Add(buttons);
            dock.Children.Add(tabs);
            Content = dock;
        }

        /// <summary>
        /// Saves only the selected tab. Each event fires only when its dictionary has entries.
        /// </summary>
        private void Save()
        {
            try
            {
                var tab = tabs.SelectedItem as TabItem;
                if (tab == null) return;
                // Text is parsed with the invariant culture, so "1.5" is read with '.' as the
                // decimal point. Any text that is not a number throws before either event fires,
                // so nothing from the tab is sent.
                var bools = new Dictionary<int, bool>();
                var doubles = new Dictionary<int, double>();
                foreach (var row in editors[tab])
                {
                    // Values are keyed by ClientHandle. If two rows in one tab share a handle, the
                    // later row's value is kept.
                    if (row.Item2 is CheckBox)
                        bools[row.Item1.ClientHandle] = ((CheckBox)row.Item2).IsChecked == true;
                    else
                        doubles[row.Item1.ClientHandle] = double.Parse(((TextBox)row.Item2).Text, CultureInfo.InvariantCulture);
                }
                if (bools.Count > 0 && SaveBoolenValue != null) SaveBoolenValue((int)tab.Tag, settingType, bools);
                if (doubles.Count > 0 && SaveDoubleValue != null) SaveDoubleValue((int)tab.Tag, settingType, doubles);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
                MessageBox.Show(ex.Message);
            }
        }
    }

    /// <summary>
    /// 系统设置: the same dialog over the system parameters, with a button that asks the owner
    /// to open the factory settings.
    /// </summary>
    public class SystemConfigBase : FactoryConfigBase
    {
        public delegate void delModifyFactoryConfig();
        public event delModifyFactoryConfig ModifySystemConfig;

        public SystemConfigBase(List<SystemSettingGroup> groups, string Lanaguage, SystemSetting systemSetting)
            : base(groups, Lanaguage, systemSetting)
        {
            // settingType is read only inside the event handlers, so this value applies to every
            // event the dialog raises.
            settingType = SystemSettingTypeEnum.SystemParameter;
            var modify = new Button { Content = "工厂设置", Width = 80, Margin = new Thickness(4) };
            modify.Click += (s, e) => { if (ModifySystemConfig != null) ModifySystemConfig(); };
            // Inserting at position 0 places this button to the left of Save in the right-aligned
            // row.
            buttons.Children.Insert(0, modify);
        }
    }
}
