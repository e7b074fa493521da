/*
 * Reads and writes the state of a table of controls in which each row is an object array: [0] the
 * control, [1] its name, [2] its category, [3] its type, [4] to [7] left, top, width and height,
 * and [8] a value. GetCommandItemIndex maps names to rows, and GetCommandItems builds one
 * CommandItem per row in the same order, so later calls pair item i with row i. Values are read
 * out by GetControlValue and GetCommandItemControlValue and written back by SetConfiguration and
 * SetControlValue. Radio-button rows carry their value in [8] instead of in the control.
 */
namespace Veltelio.Utility.Helper;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Veltelio.Utility;
using Veltelio.Utility.Resources;

using DRALETO.Framework.Logging;

class UIHelper
{
    internal static bool IsCameraControlKey(Key key)
    {
        return key == Key.Down || key == Key.Up || key == Key.Left || key == Key.Right ||
        key == Key.Home || key == Key.End || key == Key.PageUp || key == Key.PageDown;
    }

    /// <summary>
    /// Maps each row's name ([1]) to the indexes of the rows that carry it, in row order.
    /// </summary>
    internal static IDictionary<string, IList<int>> GetCommandItemIndex(object[][] controls)
    {
        IDictionary<string, IList<int>> retValue = new Dictionary<string, IList<int>>();

        // GetUpperBound(0) is Length - 1, so an empty table gives an empty map. For names "mode",
        // "mode", "speed" the result is mode → [0, 1] and speed → [2].
        for (int i = 0; i <= controls.GetUpperBound(0); i++)
        {
            var name = controls[i][1].ToString();
            if (!retValue.ContainsKey(name))
            {
                retValue.Add(name, new List<int>());
            }

            retValue[name].Add(i);
        }

        return retValue;
    }

    public static CommandItem GetCommandItem(string name, IList<CommandItem> commandItems, IDictionary<string, IList<int>> commandItemIndex, object[][] commandItemControls)
    {
        // Uses only the first row with this name, and throws KeyNotFoundException for an unknown
        // name. commandItems must be index-aligned with the rows, as GetCommandItems builds them.
        var index = commandItemIndex[name][0];
        var commandItem = commandItems[index];
        var commandItemControl = (Control)commandItemControls[index][0];

        if (commandItemControl != null)
        {
            // Refreshes the stored item in place from its live control. A RadioButton row gets a
            // null Value, since GetControlValue has no branch for radio buttons.
            commandItem.IsEnabled = commandItemControl.IsEnabled;
            commandItem.Value = GetControlValue(commandItemControl);

        }

        return commandItem;
    }

    /// <summary>
    /// The value a configuration control holds: a TextBox's text, a PasswordBox's password, a
    /// CheckBox's checked state, a ComboBox's selected value or a Slider's value; null for others.
    /// </summary>
    public static object GetControlValue(Control c)
    {
        if (c is TextBox)
        {
            return ((TextBox)c).Text;
        }
        else if (c is PasswordBox)
        {
            return ((PasswordBox)c).Password;
        }
        else if (c is CheckBox)
        {
            // An indeterminate (null) IsChecked is read as false.
            return ((CheckBox)c).IsChecked == true;
        }
        else if (c is ComboBox)
        {
            return ((ComboBox)c).SelectedValue;
        }
        else if (c is Slider)
        {
            return ((Slider)c).Value;
        }

        return null;
    }

    public static IList<CommandItem> GetCommandItems(object[][] commandItemControls)
    {
        IList<CommandItem> commandItems = new List<CommandItem>();

        for (int i = 0; i <= commandItemControls.GetUpperBound(0); i++)
        {

            // Columns 4 to 7 are unboxed with (int), so they must hold boxed int values; a boxed
            // long or double throws InvalidCastException.
            var commandItem = CreateCommandItem(
                commandItemControls[i][1].ToString(),
                commandItemControls[i][2].ToString(),
                commandItemControls[i][3].ToString(),
                (int)commandItemControls[i][4],
                (int)commandItemControls[i][5],
                (int)commandItemControls[i][6],
                (int)commandItemControls[i][7]);

            // Column 8 becomes the initial Value; for radio-button rows, that is the value the
            // button stands for.
            commandItem.Value = commandItemControls[i][8];

            commandItems.Add(commandItem);

        }

        return commandItems;
    }

    public static CommandItem CreateCommandItem(string name, string category, string type, int left, int top, int width, int height, string confirmationMessage)
    {
        return CreateCommandItem(name, category, type, left, top, width, height, null, confirmationMessage);
    }

    public static CommandItem CreateCommandItem(string name, string category, string type, int left, int top, int width, int height)
    {
        return CreateCommandItem(name, category, type, left, top, width, height, null, null);
    }

    public static CommandItem CreateCommandItem(string name, string category, string type, int left, int top, int width, int height, IDictionary<string, object> options)
    {
        return CreateCommandItem(name, category, type, left, top, width, height, null, null, options);
    }

    public static CommandItem CreateCommandItem(string name, string category, string type, int left, int top, int width, int height, object value, string confirmationMessage)
    {
        return CreateCommandItem(name, category, type, left, top, width, height, value, confirmationMessage, null);
    }

    public static CommandItem CreateCommandItem(string name, string category, string type, int left, int top, int width, int height, object value, string confirmationMessage, bool isEnabled)
    {
        var retValue = CreateCommandItem(name, category, type, left, top, width, height, value, confirmationMessage, null);
        retValue.IsEnabled = isEnabled;

        return retValue;
    }

    /// <summary>
    /// Every other overload ends here. options is assigned only when it is non-null, so otherwise
    /// CommandItem keeps its own default.
    /// </summary>
    public static CommandItem CreateCommandItem(string name, string category, string type, int left, int top, int width, int height, object value, string confirmationMessage, IDictionary<string, object> options)
    {
        var commandItem = new CommandItem();
        commandItem.Name = name;
        commandItem.Category = category;
        commandItem.Type = type;
        commandItem.Left = left;
        commandItem.Top = top;
        commandItem.Width = width;
        commandItem.Height = height;
        commandItem.Value = value;
        commandItem.ConfirmationMessage = confirmationMessage;
        if (options != null)
        {
            commandItem.Options = options;
        }

        return commandItem;
    }

    public static void GetConfiguration(Command command, IDictionary<string, object> availableConfigurations)
    {
        if (string.IsNullOrEmpty(command.CommandDetail))
        {
            // An empty detail means all available configurations are requested.
            command.AddConfigurations(availableConfigurations);
        }
        else
        {
            // Keys are lower-cased, so a detail of "Speed" looks up "speed";
            // availableConfigurations needs lower-case keys unless its comparer ignores case.
            var configurationName = command.CommandDetail.ToLower();

            if (!command.Configurations.ContainsKey(configurationName))
            {
                // The key is added with null first, so a requested name that is not available
                // still appears, with a null value.
                command.Configurations.Add(configurationName, null);
            }

            if (availableConfigurations.ContainsKey(configurationName))
            {
                command.Configurations[configurationName] = availableConfigurations[configurationName];
            }
        }
    }

    public static IDictionary<string/*configuration name*/, object/*value*/> GetConfigurations(object[][] commandItemControls)
    {
        return GetCommandItemControlValues(commandItemControls, "configuration");
    }

    public static void ShowWarningMessage(string message)
    {
        MessageBox.Show(message);
    }

    public static void ShowException(System.Exception ex)
    {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

    }

    /// <summary>
    /// Returns false, with value null, when the row's category differs, the row has no control, or
    /// the control is an unchecked radio button.
    /// </summary>
    public static bool GetCommandItemControlValue(object[] commandItemControls, string category, out object value)
    {
        value = null;
        if (commandItemControls[2].ToString() != category)
        {
            return false;
        }


        var c = commandItemControls[0] as Control;
        if (c == null)
        {
            return false;
        }

        if (c is RadioButton && ((RadioButton)c).IsChecked != true)
        {
            return false;
        }


        // A checked radio button reports column 8, the option it stands for, so in a group sharing
        // one name only the checked row yields a value.
        value = c is RadioButton ? commandItemControls[8] : GetControlValue(c);
        return true;
    }

    public static IDictionary<string, object> GetCommandItemControlValues(object[][] commandItemControls, string category)
    {
        IDictionary<string, object> retValue = new Dictionary<string, object>();

        for (int i = 0; i <= commandItemControls.GetUpperBound(0); i++)
        {
            if (commandItemControls[i][2].ToString() == category)
            {
                object configValue;
                if (GetConfiguration(commandItemControls[i], out configValue))
                {
                    // Rows with the same name overwrite earlier ones, so the last reporting row
                    // wins. A non-string name gives a null key, which Dictionary rejects with
                    // ArgumentNullException.
                    retValue[commandItemControls[i][1] as string] = configValue;
                }
            }
        }

        return retValue;
    }

    public static bool GetConfiguration(object[] commandItemControls, out object value)
    {
        return GetCommandItemControlValue(commandItemControls, "configuration", out value);
    }

    public static bool SetConfiguration(string name, object value, IDictionary<string, IList<int>> commandItemIndex, object[][] commandItemControls)
    {
        if (!commandItemIndex.ContainsKey(name))
        {
            return false;
        }

        bool retValue = false;
        var itemIndexes = commandItemIndex[name];
        for (int i = 0; i < itemIndexes.Count; i++)
        {

            if (commandItemControls[itemIndexes[i]][2].ToString() != "configuration")
            {
                continue;
            }

            // A radio row is checked only when the text of its column 8 equals the text of value,
            // and checking it makes WPF uncheck the others in its group. A null value throws
            // NullReferenceException once a radio row is reached.
            var c = commandItemControls[itemIndexes[i]][0] as Control;

            if (c == null)
            {
                continue;

            }
            else if (c is RadioButton && commandItemControls[itemIndexes[i]][8].ToString() == value.ToString())
            {
                ((RadioButton)c).IsChecked = true;
                retValue = true;
            }
            else
            {
                SetControlValue(c, value);
                // Radio rows that do not match also land here, and SetControlValue leaves them
                // unchanged. So true means a configuration row with a control was found, not that
                // a radio button was checked.
                retValue = true;
            }
        }

        return retValue;
    }

    public static void PopulateCommandItemsProperties(IList<CommandItem> commandItems, object[][] commandItemControls)
    {
        // Runs over commandItems.Count, so the control table needs at least that many rows in the
        // same order. Radio rows take their column 8 value whether or not they are checked.
        for (int i = 0; i < commandItems.Count; i++)
        {
            var c = commandItemControls[i][0] as Control;
            if (c == null)
            {
                continue;
            }

            commandItems[i].Value = c is RadioButton ? commandItemControls[i][8] : GetControlValue(c);
            commandItems[i].IsEnabled = c.IsEnabled;
        }
    }

    /// <summary>
    /// Puts a value into a configuration control of the kinds GetControlValue reads; other controls,
    /// radio buttons among them, are left alone.
    /// </summary>
    public static void SetControlValue(Control c, object value)
    {
        // Conversions use the invariant culture, so "0.5" gives 0.5 under any UI culture, and a
        // null value gives an empty string, false or 0. A ComboBox gets the value as given, so it
        // must match the type of the items' selected values.
        if (c is TextBox)
        {
            ((TextBox)c).Text = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        else if (c is PasswordBox)
        {
            ((PasswordBox)c).Password = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        else if (c is CheckBox)
        {
            ((CheckBox)c).IsChecked = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
        else if (c is ComboBox)
        {
            ((ComboBox)c).SelectedValue = value;
        }
        else if (c is Slider)
        {
            ((Slider)c).Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
