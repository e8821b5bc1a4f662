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
            System.Windows.Data.Binding headerBinding = new System.Windows.Data.Binding();
            // The header binds to the Name string captured here, so later Name changes won't reach
            // it.
            headerBinding.Source = command.Name;
            SetBinding(HeaderProperty, headerBinding);

            // The tooltip binds by path to the command's Description property instead.
            System.Windows.Data.Binding toolTipBinding = new System.Windows.Data.Binding("Description");
            toolTipBinding.Source = command;
            SetBinding(ToolTipProperty, toolTipBinding);

            //Set Icon
            Icon = command.Icon;
        }
    }
}
