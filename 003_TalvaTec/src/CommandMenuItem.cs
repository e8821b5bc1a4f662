using System.Windows.Controls;

namespace TalvaTec
{
    /// <summary>
    /// MenuItem that uses GuiCommands to reflect their state. Menu items created with these will have their text,
    /// command, and icon set to the given GuiCommand.
    /// </summary>
    public class CommandMenuItem : MenuItem
    {
        public CommandMenuItem(GUICommand command)
        {
            Command = command;
            //Set binding
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
            binding.Source = command.Name;
            SetBinding(HeaderProperty, binding);

            System.Windows.Data.Binding binding2 = new System.Windows.Data.Binding("Description");
            binding2.Source = command;
            SetBinding(ToolTipProperty, binding2);

            //Set Icon
            Icon = command.Icon;
        }
    }
}
