/*
 * Runs a script editor window in which each script line is one paragraph of a rich text box.
 * Toolbar commands create, load, save and check scripts, and three linked combo boxes list
 * scriptable objects, their members and code samples that can be inserted at the caret. On load,
 * reflection over the assembly holding ScriptBase fills the object list and two keyword tables.
 * FormatParagraph uses those tables to colour text, and the key-up handler uses them to pick
 * members after a typed period. A change flag set by key presses and inserts drives the title
 * asterisk and the save prompts on New, Load and close.
 */
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using YACEAutomation;
using static YACEAutomation.CodeProvider;

namespace TalvaTec
{
    /// <summary>
    /// Interaction logic for ScriptWindow.xaml
    /// </summary>
    public partial class ScriptWindow : Window
    {
        /// <summary>
        /// True while the editor holds a script named Default; saveCurrentDocument then shows a
        /// Save dialog even for a plain Save, so that path never writes straight to the Default
        /// file.
        /// </summary>
        private bool m_isDefaultDocument;
        /// <summary>
        /// Set by key presses and inserts, and cleared by loadScript and by successful saves.
        /// UpdateTitle shows it as a trailing "*", and New, Load and window closing offer to save
        /// while it is true.
        /// </summary>
        private bool m_isDocumentChanged = false;
        /// <summary>
        /// Settings store that keeps "LastOpenScriptDirectory", so open and save dialogs start in
        /// the folder used last.
        /// </summary>
        private YACERuntime.Configuration m_config;

        /// <summary>
        /// The collections and commands are created before InitializeComponent, so they already
        /// exist when the controls declared in XAML are built.
        /// </summary>
        public ScriptWindow(YACERuntime.Configuration configuration, string documentFolder)
        {
            m_documentFolder = documentFolder;
            m_config = configuration;

            ClassObjects = new ObservableCollection<string>();
            ObjectMembers = new ObservableCollection<ObjectMemberInfo>();
            MemberSamples = new ObservableCollection<string>();
            CompilerErrors = new ObservableCollection<CompilerError>();

            CommandNew = new GUICommand("New", "Opens a new script");
            CommandNew.OnExecute += CommandNew_OnExecute;
            CommandNew.OnCanExecute += CommandNew_OnCanExecute;

            CommandLoad = new GUICommand("Load...", "Load a script");
            CommandLoad.OnExecute += CommandLoad_OnExecute;
            CommandLoad.OnCanExecute += CommandLoad_OnCanExecute;

            CommandSave = new GUICommand("Save", "Saves the script with the current name");
            CommandSave.OnExecute += CommandSave_OnExecute;
            CommandSave.OnCanExecute += CommandSave_OnCanExecute;

            CommandSaveAs = new GUICommand("Save...", "Saves the script with the current name");
            CommandSaveAs.OnExecute += CommandSaveAs_OnExecute;
            CommandSaveAs.OnCanExecute += CommandSaveAs_OnCanExecute;

            CommandCheck = new GUICommand("Check", "Checks the script agains syntax errors");
            CommandCheck.OnExecute += CommandCheck_OnExecute;
            CommandCheck.OnCanExecute += CommandCheck_OnCanExecute;

            CommandInsertObject = new GUICommand("Insert Object", "Inserts the selected object into the script");
            CommandInsertObject.OnExecute += CommandInsertObject_OnExecute;
            CommandInsertObject.OnCanExecute += CommandInsertObject_OnCanExecute;

            CommandInsertMember = new GUICommand("Insert Member", "Inserts a member of the selected object");
            CommandInsertMember.OnExecute += CommandInsertMember_OnExecute;
            CommandInsertMember.OnCanExecute += CommandInsertMember_OnCanExecute;

            CommandInsertMemberSample = new GUICommand("Insert Example", "Inserts an example of the selected object and member");
            CommandInsertMemberSample.OnExecute += CommandInsertMemberSample_OnExecute;
            CommandInsertMemberSample.OnCanExecute += CommandInsertMemberSample_OnCanExecute;

            this.InitializeComponent();
        }

        /// <summary>
        /// Leaving e untouched allows the command to run; this and the other two insert checks
        /// block only when their combo box has no selection.
        /// </summary>
        private void CommandInsertMemberSample_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
            if (comboBoxSamples.SelectedIndex == -1) e.SetCannnotExecute("No example selected");
        }

        private void CommandInsertMemberSample_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            // The sample text goes in exactly as listed, with nothing appended. Focus returns to
            // the editor so typing continues at the caret.
            var sample = comboBoxSamples.SelectedItem as string;
            if (sample != null && textBoxScript.CaretPosition != null)
            {
                textBoxScript.CaretPosition.InsertTextInRun(sample);
                m_isDocumentChanged = true;
                UpdateTitle();
                textBoxScript.Focus();
            }
        }


        private void CommandInsertMember_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
            if (comboBoxmembers.SelectedIndex == -1) e.SetCannnotExecute("No member selected");
        }

        private void CommandInsertMember_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            // The inserted text comes from member.GetCode, so its form is decided by
            // ObjectMemberInfo.
            var member = comboBoxmembers.SelectedItem as ObjectMemberInfo;
            if (member != null && textBoxScript.CaretPosition != null)
            {
                textBoxScript.CaretPosition.InsertTextInRun(member.GetCode());
                m_isDocumentChanged = true;
                UpdateTitle();
                textBoxScript.Focus();
            }
        }

        private void CommandInsertObject_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
            if (comboBoxObjects.SelectedIndex == -1) e.SetCannnotExecute("No object selected");
        }

        private void CommandInsertObject_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            var text = comboBoxObjects.SelectedItem as string;
            if (text != null && textBoxScript.CaretPosition != null)
            {
                // A "." is appended so a member name can follow, e.g. object "Pump" inserts
                // "Pump.". This is not a key press, so the member lookup in
                // textBoxScript_PreviewKeyUp does not run.
                textBoxScript.CaretPosition.InsertTextInRun(text + ".");
                m_isDocumentChanged = true;
                UpdateTitle();
                textBoxScript.Focus();
            }
        }

        private void CommandCheck_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
        }

        private void CommandCheck_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            // Earlier results are removed first, so the list shows only the outcome of this check.
            CompilerErrors.Clear();
            var sb = new System.Text.StringBuilder();
            // Paragraphs are joined with line breaks, so line N of the checked source is paragraph
            // N, counted from 1. listBoxErrors_MouseDoubleClick counts paragraphs the same way
            // when it jumps to error.Line.
            List<string> lines = GetScriptLines();
            foreach (var line in lines)
            {
                sb.AppendLine(line);
            }
            {

                // Uses the language loadScript chose from the file extension: C# at start, or VB
                // after a .vb file is loaded.
                var errors = ScriptInterface.CheckScript(m_scriptLanguage, sb.ToString());
                if (errors == null)
                {
                    CompilerErrors.Add(new CompilerError(m_scriptFileName, 0, 0, "", "OK"));
                }
                else
                {
                    if (errors.Length == 0)
                    {
                        CompilerErrors.Add(new CompilerError(m_scriptFileName, 0, 0, "", "OK"));
                    }
                    foreach (var error in errors)
                    {
                        CompilerErrors.Add(error);
                    }
                }
            }
        }

        /// <summary>
        /// Filled by CommandCheck_OnExecute; the Line of each entry is used to move the caret when
        /// the entry is double-clicked.
        /// </summary>
        public ObservableCollection<CompilerError> CompilerErrors { get; private set; }

        private void CommandSaveAs_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
        }

        private void CommandSaveAs_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            // true always shows the file dialog, whatever the current name.
            saveCurrentDocument(true);
        }

        private void CommandSave_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
        }

        private void CommandSave_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            // false reuses ScriptFileName, unless the current document is the Default script.
            saveCurrentDocument(false);
        }

        private void CommandLoad_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
        }

        private void CommandLoad_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            // Cancel aborts the load. Yes also aborts if the save fails or its dialog is
            // dismissed. No discards the edits.
            if (m_isDocumentChanged)
            {
                MessageBoxResult result = MessageBox.Show(this, "Do you want to save current script?", "Script changed", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    return;
                }
                if (result == MessageBoxResult.Yes)
                {
                    if (!saveCurrentDocument(false))
                        return;
                }
            }

            var dialog = new OpenFileDialog();
            // Starts in the last used folder, or in the document folder when nothing has been
            // stored yet.
            if (m_config.readString("LastOpenScriptDirectory") != null)
            {
                dialog.InitialDirectory = m_config.readString("LastOpenScriptDirectory");
            }
            else
            {
                dialog.InitialDirectory = m_documentFolder;
            }
            dialog.Filter = "All|*.cs;*.vb|C# Script (*.cs)|*.cs|Visual Basic Script (*.vb)|*.vb";
            // ShowDialog returns a nullable bool; any result other than true leaves the current
            // document untouched.
            var ret = dialog.ShowDialog(this);
            if (ret != true)
                return;

            var dirName = Path.GetDirectoryName(dialog.FileName);
            // The folder is stored before loading, so the next open or save dialog starts there.
            m_config.writeString("LastOpenScriptDirectory", dirName);
            ScriptFileName = dialog.FileName;
            // A file named Default, compared without extension and ignoring case, is treated as
            // the template; the next Save then asks for a new name.
            m_isDefaultDocument = Path.GetFileNameWithoutExtension(dialog.FileName).Equals("Default", StringComparison.OrdinalIgnoreCase);
            // loadScript sets ScriptFileName again, clears the change flag and picks the script
            // language.
            loadScript(ScriptFileName);
        }

        private void CommandNew_OnCanExecute(GUICommand command, object executeParameter, GUICommand.GUICommandCanEventArgs e)
        {
        }

        private void CommandNew_OnExecute(GUICommand command, object executeParameter, GUICommand.GUICommandExecuteEventArgs e)
        {
            if (m_isDocumentChanged)
            {
                MessageBoxResult result = MessageBox.Show(this, "Do you want to save current script?", "Script changed", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    return;
                }
                if (result == MessageBoxResult.Yes)
                {
                    if (!saveCurrentDocument(false))
                        return;
                }
            }
            // New reloads Default.cs from the document folder as a starting template. Because it
            // is marked as the default document, its first save asks for a name.
            ScriptFileName = Path.Combine(m_documentFolder,"Default.cs");
            m_isDefaultDocument = true;
            loadScript(ScriptFileName);
        }

        /// <summary>
        /// A dialog is shown when chooseFile is true or the document is the Default script;
        /// otherwise the text goes straight to ScriptFileName. Returns true only when the file was
        /// written. It returns false on a cancelled dialog, a Default name or a failed write, and
        /// New, Load and closing then stop.
        /// </summary>
        private bool saveCurrentDocument(bool chooseFile)
        {
            if (chooseFile || m_isDefaultDocument)
            {
                var dialog = new SaveFileDialog();
                dialog.AddExtension = true;
                if (m_config.readString("LastOpenScriptDirectory") != null)
                {
                    dialog.InitialDirectory = m_config.readString("LastOpenScriptDirectory");
                }
                else
                {
                    dialog.InitialDirectory = m_documentFolder;
                }
                dialog.Filter = "C# Script (*.cs)|*.cs|Visual Basic Script (*.vb)|*.vb";
                var ret = dialog.ShowDialog(this);
                if (ret != true)
                    return false;
                // Compared without extension and ignoring case, so "default.vb" is refused as well
                // as "Default.cs".
                if( Path.GetFileNameWithoutExtension(dialog.FileName).Equals("Default",StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this,"The 'Default' script should not be overridden","Save error",MessageBoxButton.OK,MessageBoxImage.Warning);
                    return false;
                }
                // The folder and name are taken over only after the name has been accepted.
                var dirName = Path.GetDirectoryName(dialog.FileName);
                m_config.writeString("LastOpenScriptDirectory", dirName);
                ScriptFileName = dialog.FileName;
            }
            if (!saveScript(ScriptFileName))
            {
                return false;
            }
            // Clearing the default flag lets later plain Saves write straight to the chosen file.
            m_isDefaultDocument = false;
            m_isDocumentChanged = false;
            UpdateTitle();
            return true;
        }

        /// <summary>
        /// Asks each of the three insert commands to refresh its state, since each depends on a
        /// combo box SelectedIndex. Called after every selection change in those boxes.
        /// </summary>
        private void UpdateInserts()
        {
            CommandInsertObject.UpdateCommand();
            CommandInsertMember.UpdateCommand();
            CommandInsertMemberSample.UpdateCommand();
        }

        public GUICommand CommandNew { get; private set; }
        public GUICommand CommandLoad { get; private set; }
        public GUICommand CommandSave { get; private set; }
        public GUICommand CommandSaveAs { get; private set; }
        public GUICommand CommandCheck { get; private set; }
        public GUICommand CommandInsertObject { get; private set; }
        public GUICommand CommandInsertMember { get; private set; }
        public GUICommand CommandInsertMemberSample { get; private set; }
        /// <summary>
        /// UpdateTitle reads this field directly, so assignments should go through ScriptFileName
        /// to keep the title current.
        /// </summary>
        string m_scriptFileName = "";
        public string ScriptFileName 
        {
            get
            {
                return m_scriptFileName;
            }
            set
            {
                m_scriptFileName = value;
                UpdateTitle();
            }
        }
        
        
        /// <summary>
        /// For file F, gives "Script - F *" while changed and "Script - F " with a trailing space
        /// otherwise.
        /// </summary>
        private void UpdateTitle()
        {
            Title = string.Format("Script - {0} {1}", m_scriptFileName, m_isDocumentChanged ? "*" : "");
        }
        /// <summary>
        /// Names of ScriptBase properties marked with ScriptElementAttribute, offered as insertable
        /// objects.
        /// </summary>
        public ObservableCollection<string> ClassObjects { get; private set; }
        /// <summary>
        /// Marked members of the type of the selected object, sorted; MemberSamples holds the
        /// samples of the selected member.
        /// </summary>
        public ObservableCollection<ObjectMemberInfo> ObjectMembers { get; private set; }
        public ObservableCollection<string> MemberSamples { get; private set; }

        /// <summary>
        /// Maps each marked type to its marked instance members. ScriptBase also gets a key, but
        /// its list stays empty because its members go to the root tables.
        /// </summary>
        Dictionary<Type, List<MemberInfo>> m_typeMembers = new Dictionary<Type, List<MemberInfo>>();
        /// <summary>
        /// Marked ScriptBase properties; comboBoxObjects_SelectionChanged finds the selected object
        /// here by name.
        /// </summary>
        List<MemberInfo> m_rootMembers = new List<MemberInfo>();
        ScriptLanguage m_scriptLanguage = ScriptLanguage.CSharp;
        /// <summary>
        /// Names of marked ScriptBase properties and of marked members of the other types, coloured
        /// blue. The period lookup also checks names here first, and for a repeated name the first
        /// member found is kept.
        /// </summary>
        Dictionary<string, object> m_memberKeywords = new Dictionary<string, object>();
        /// <summary>
        /// Names of marked ScriptBase members that are not properties, such as methods, coloured
        /// dark magenta and bold.
        /// </summary>
        Dictionary<string, object> m_rootKeywords = new Dictionary<string, object>();

        /// <summary>
        /// Builds the object list and both keyword tables from attributes, then opens Default.cs.
        /// Loading the script last means its paragraphs are coloured with complete tables.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            Assembly assembly = Assembly.GetAssembly(typeof(ScriptBase));
            if (assembly != null)
            {
                Type[] types = assembly.GetTypes();
                foreach (var type in types)
                {
                    // Types without ScriptElementAttribute are skipped, along with all their
                    // members.
                    var typeAtt = type.GetCustomAttribute<ScriptElementAttribute>();
                    if (typeAtt != null)
                    {
                        // ScriptBase is the root: its marked properties become the selectable
                        // objects, and its other marked members serve only as highlighted
                        // keywords.
                        var isRoot = type == typeof(ScriptBase);
                        m_typeMembers.Add(type, new List<MemberInfo>());
                        // Public and non-public instance members are both scanned; static members
                        // are not included.
                        MemberInfo[] members = type.GetMembers(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                        foreach (var member in members)
                        {
                            var memberAtt = member.GetCustomAttribute<ScriptElementAttribute>();
                            if (memberAtt != null)
                            {
                                if (isRoot)
                                {
                                    if (member.MemberType == MemberTypes.Property)
                                    {
                                        ClassObjects.Add(member.Name);
                                        m_rootMembers.Add(member);
                                        // The ContainsKey guard keeps the first member for a name,
                                        // so overloads and names shared between types do not make
                                        // Add throw.
                                        if (!m_memberKeywords.ContainsKey(member.Name))
                                            m_memberKeywords.Add(member.Name, member);
                                    }
                                    else
                                    {
                                        if (!m_rootKeywords.ContainsKey(member.Name))
                                            m_rootKeywords.Add(member.Name, member);
                                    }
                                }
                                else
                                {
                                    m_typeMembers[type].Add(member);
                                    if (!m_memberKeywords.ContainsKey(member.Name))
                                        m_memberKeywords.Add(member.Name, member);
                                }
                            }
                        }
                    }
                }
            }
            // The window always opens on the Default template from the document folder.
            m_isDefaultDocument = true;
            loadScript(System.IO.Path.Combine(m_documentFolder,"Default.cs"));
        }


        /// <summary>
        /// Rebuilds the document as one paragraph per file line and colours each one. The change
        /// flag is cleared first. An extension other than .cs or .vb keeps the previous language.
        /// </summary>
        private void loadScript(string scriptFile)
        {
            m_isDocumentChanged = false;
            textBoxScript.Document.Blocks.Clear();
            // A fixed page width of 1000 lets lines grow wider than the box before they wrap.
            textBoxScript.Document.PageWidth = 1000;
            var lines = System.IO.File.ReadAllLines(scriptFile);
            foreach (var line in lines)
            {
                var paragraph = new Paragraph(new Run(line));
                // Zero margin removes the spacing WPF puts between paragraphs, so script lines sit
                // together like plain text.
                paragraph.Margin = new Thickness(0);
                textBoxScript.Document.Blocks.Add(paragraph);
                // Colouring runs after the paragraph is in the document, because the word search
                // walks document positions.
                FormatParagraph(paragraph);
            }
            if (Path.GetExtension(scriptFile).Equals(".cs", StringComparison.OrdinalIgnoreCase))
            {
                m_scriptLanguage = ScriptLanguage.CSharp;
            }
            else if (Path.GetExtension(scriptFile).Equals(".vb", StringComparison.OrdinalIgnoreCase))
            {
                m_scriptLanguage = ScriptLanguage.VBasic;
            }
            ScriptFileName = scriptFile;
            UpdateTitle();
        }

        /// <summary>
        /// Writes the whole document as plain text: TextRange.Save with DataFormats.Text fills a
        /// memory stream, and its bytes are written to the file. Any exception shows its message
        /// and returns false, so the change flag stays set and the caller stops.
        /// </summary>
        private bool saveScript(string scriptFile)
        {
            try
            {
                // File.Delete does not throw when the file is missing, so a new name gets through
                // this step.
                File.Delete(scriptFile);
                var memoryStream = new MemoryStream();
                var documentTextRange = new TextRange(textBoxScript.Document.ContentStart, textBoxScript.Document.ContentEnd);
                documentTextRange.Save(memoryStream, DataFormats.Text);
                // Save leaves the stream at its end, so it is rewound before the bytes are read
                // back.
                memoryStream.Seek(0, SeekOrigin.Begin);
                var bytes = new byte[memoryStream.Length];
                memoryStream.Read(bytes, 0, bytes.Length);
                File.WriteAllBytes(scriptFile, bytes);
                m_isDocumentChanged = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Save error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }


        /// <summary>
        /// One string per top-level block, in document order, which keeps list index and script
        /// line in step.
        /// </summary>
        private List<string> GetScriptLines()
        {
            List<string> lines = new List<string>();
            foreach (Block block in textBoxScript.Document.Blocks)
            {
                TextRange textRange = new TextRange(block.ElementStart, block.ContentEnd);
                lines.Add(textRange.Text);
            }
            return lines;
        }

        /// <summary>
        /// Resets the whole paragraph to black normal weight, then either greys it as a comment or
        /// colours each keyword. Runs for every paragraph on load and for the caret paragraph after
        /// each key release.
        /// </summary>
        private void FormatParagraph(Paragraph p)
        {
            TextRange textRange = new TextRange(p.ContentStart, p.ContentEnd);

            // Default color
            textRange.ApplyPropertyValue(TextElement.ForegroundProperty, System.Windows.Media.Brushes.Black);
            textRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);
            string txt = textRange.Text;
            // Leading spaces and tabs are ignored, so an indented line starting with "//" turns
            // grey as a whole.
            if (txt.TrimStart(' ', '\t').StartsWith("//"))
            {
                textRange.ApplyPropertyValue(TextElement.ForegroundProperty, System.Windows.Media.Brushes.DarkGray);
            }
            else
            {
                // Splitting on these separators yields candidate names, e.g. "Pump.Start(1);"
                // gives "Pump", "Start" and "1". Each candidate is looked up in both keyword
                // tables.
                var tokens = txt.Split(new char[] { ' ', '(', ')', '\t', '\n', '\r', '.', ',', ';', '-', '+' });
                foreach (var s in tokens)
                {
                    // A name in both tables gets the root style, because hasRoothKw is tested
                    // first below.
                    var hasRoothKw = m_rootKeywords.ContainsKey(s);
                    var hasMemberKw = m_memberKeywords.ContainsKey(s);
                    if (hasRoothKw || hasMemberKw)
                    {
                        // Every occurrence is searched from the paragraph start.
                        // FindWordFromPosition matches substrings, so a keyword inside a longer
                        // word is coloured too.
                        TextPointer currentPointer = textRange.Start;
                        while (currentPointer != ContentPosition.Missing)
                        {
                            var csTextRange = FindWordFromPosition(currentPointer, s);
                            if (csTextRange == null)
                                break;
                            if (hasRoothKw)
                            {
                                csTextRange.ApplyPropertyValue(TextElement.ForegroundProperty, System.Windows.Media.Brushes.DarkMagenta);
                                csTextRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
                            }
                            else
                            {
                                csTextRange.ApplyPropertyValue(TextElement.ForegroundProperty, System.Windows.Media.Brushes.Blue);
                            }
                            // The next search starts after this match, so the same occurrence is
                            // not found again.
                            currentPointer = csTextRange.End;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marking Tab as handled stops its default handling, so a tab character is inserted and
        /// the caret moved past it instead.
        /// </summary>
        private void textBoxScript_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                textBoxScript.CaretPosition.InsertTextInRun("\t");
                textBoxScript.CaretPosition = textBoxScript.CaretPosition.GetPositionAtOffset(1, LogicalDirection.Forward);
            }
            // Any key down, navigation keys included, marks the script changed; the title is
            // updated only on the first.
            if (!m_isDocumentChanged)
            {
                m_isDocumentChanged = true;
                UpdateTitle();

            }
        }

        /// <summary>
        /// Finds the selected root property by name and lists the marked members of its declared
        /// type, wrapped as ObjectMemberInfo. It then shows the property help, sorts the list and
        /// selects the first member. Selecting that member runs comboBoxmembers_SelectionChanged,
        /// which fills the samples and, after a typed period, inserts the member.
        /// </summary>
        private void comboBoxObjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var value = e.AddedItems[0] as string;
            if (value == null)
                return;
            ObjectMembers.Clear();
            foreach (var rm in m_rootMembers)
            {
                if (rm.Name.Equals(value))
                {
                    var type = GetUnderlyingType(rm);
                    // A property whose type has no entry gets an empty member list, but its help
                    // is still shown.
                    if (m_typeMembers.ContainsKey(type))
                    {
                        var members = m_typeMembers[type];
                        foreach (var m in members)
                        {
                            ObjectMembers.Add(new ObjectMemberInfo(m));
                        }
                    }
                    textBlockHelp.Document = GetHelpText(rm);
                    break;
                }
            }
            if (ObjectMembers.Count > 0)
            {
                // Sorted before selecting, so index 0 is the first member in sorted order.
                ObjectMembers.Sort();
                comboBoxmembers.SelectedIndex = 0;
            }
            UpdateInserts();
        }

        /// <summary>
        /// Shows the help of the chosen member and lists its samples, selecting the first one if
        /// there are any.
        /// </summary>
        private void comboBoxmembers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            var first = e.AddedItems[0] as ObjectMemberInfo;
            if (first != null)
            {
                textBlockHelp.Document = first.Help;
                MemberSamples.Clear();
                var samples = first.Samples;
                foreach (var sample in samples)
                {
                    MemberSamples.Add(sample);
                }
                if (MemberSamples.Count > 0)
                {
                    comboBoxSamples.SelectedIndex = 0;
                }
            }
            UpdateInserts();
            // The flag is set only by a typed period after an object name. It is cleared before
            // use, so one period inserts at most one member at the caret.
            if (m_hasObjectFound)
            {
                m_hasObjectFound = false;
                CommandInsertMember.Execute(null);
            }
        }

        /// <summary>
        /// Gives the handler delegate type for events, the field type for fields, the return type
        /// for methods and the property type for properties, and throws for anything else. Used to
        /// find the member list of a root property in m_typeMembers.
        /// </summary>
        public static Type GetUnderlyingType(MemberInfo member)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Method:
                    return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
                default:
                    throw new ArgumentException
                    (
                     "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
                    );
            }
        }

        /// <summary>
        /// Builds the help document: the description in italics, then the remark if there is one,
        /// then a list of "name : description" entries, one per parameter attribute. A member
        /// without ScriptElementAttribute gets an empty document. GetCustomAttributes returns an
        /// empty sequence when no attributes are found, so an empty list block is then added.
        /// </summary>
        public static FlowDocument GetHelpText(MemberInfo memberInfo)
        {
            var doc = new FlowDocument();
            var elemAtt = memberInfo.GetCustomAttribute<ScriptElementAttribute>();
            var paramAtt = memberInfo.GetCustomAttributes<ScriptElementParamAttribute>();
            var remarkAtt = memberInfo.GetCustomAttribute<ScriptElementRemarkAttribute>();
            if (elemAtt != null)
            {
                Paragraph par = new Paragraph(new Run(elemAtt.Description));
                par.FontStyle = FontStyles.Italic;
                doc.Blocks.Add(par);
                if (remarkAtt != null)
                {
                    Paragraph pr = new Paragraph(new Run(remarkAtt.Remark));
                    doc.Blocks.Add(pr);
                } 
                if (paramAtt != null)
                {
                    var list = new System.Windows.Documents.List();
                    foreach (var param in paramAtt)
                    {
                        var p = new Paragraph();
                        p.Inlines.Add(new Run(param.Name));
                        p.Inlines.Add(new Run(" : "));
                        p.Inlines.Add(new Run(param.Description));
                        list.ListItems.Add(new ListItem(p));
                    }
                    doc.Blocks.Add(list);
                }
            }
            return doc;
        }

        /// <summary>
        /// Each ScriptElementCode attribute adds one sample, or one per "|"-separated value in
        /// Variables, filled into {0} of Code. For example, Code "Set({0})" with Variables "1|2"
        /// gives "Set(1)" and "Set(2)".
        /// </summary>
        internal static List<string> GetSamples(MemberInfo memberInfo)
        {
            var list = new List<string>();
            var codes = memberInfo.GetCustomAttributes<ScriptElementCodeAttribute>();
            if (codes == null)
                return list;
            foreach (var code in codes)
            {
                if (string.IsNullOrEmpty(code.Variables))
                {
                    list.Add(code.Code);
                }
                else
                {
                    var variables = code.Variables.Split('|');
                    foreach (var variable in variables)
                    {
                        list.Add(string.Format(code.Code, variable));
                    }
                    
                }
            }
            return list;
        }

        /// <summary>
        /// Steps forward through context positions and looks only at text runs, returning the first
        /// match inside a single run. Text split across two runs is not matched. The walk is not
        /// limited to the starting paragraph, and it returns null at the document end.
        /// </summary>
        private static TextRange FindWordFromPosition(TextPointer position, string word)
        {
            while (position != null)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string textRun = position.GetTextInRun(LogicalDirection.Forward);
                    //Find the starting index of any substring that matches "word"
                    int indexInRun = textRun.IndexOf(word);
                    if (indexInRun >= 0)
                    {
                        TextPointer start = position.GetPositionAtOffset(indexInRun);
                        TextPointer end = start.GetPositionAtOffset(word.Length);
                        return new TextRange(start, end);
                    }
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
            // position will be null if "word" is not found.
            return null;
        }

        /// <summary>
        /// After each key release, recolours the caret paragraph, looks for an object name before a
        /// typed period and updates the line indicator.
        /// </summary>
        private void textBoxScript_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (textBoxScript.CaretPosition != null && textBoxScript.CaretPosition.Paragraph != null)
            {
                FormatParagraph(textBoxScript.CaretPosition.Paragraph);
            }
            // Reset on every release, so only the key just released can trigger an automatic
            // member insert.
            m_hasObjectFound = false;
            if (e.Key == Key.OemPeriod)
            {
                // Starts just before the period and grows the range backwards one insertion
                // position at a time, stopping at a space or tab. For "x = Pump." it tests "p",
                // "mp", and so on up to "Pump".
                var startPosition = textBoxScript.CaretPosition.GetNextInsertionPosition(LogicalDirection.Backward);
                var ptr = startPosition;
                while (ptr != null)
                {
                    // If back, read left to right
                    TextRange textRange = new TextRange(ptr, startPosition);
                    // Positions at element boundaries can give an empty range; the loop steps
                    // further back without checking.
                    if (textRange.Text.Length == 0)
                    {
                        ptr = ptr.GetNextInsertionPosition(LogicalDirection.Backward);
                        continue;
                    }
                    if (textRange.Text.StartsWith(" ") || textRange.Text.StartsWith("\t"))
                        break;
                    if (m_memberKeywords.ContainsKey(textRange.Text))
                    {
                        // Only names shown in the object list trigger selection; member names of
                        // other types in m_memberKeywords are passed over.
                        var index = comboBoxObjects.Items.IndexOf(textRange.Text);
                        if (index >= 0)
                        {
                            m_hasObjectFound = true;
                            // Changing SelectedIndex runs comboBoxObjects_SelectionChanged, which
                            // selects the first member and so inserts it. If the object was
                            // already selected no change event fires, and the flag waits until the
                            // next member selection or key release.
                            comboBoxObjects.SelectedIndex = index;
                            comboBoxmembers.IsDropDownOpen = true;
                            break;
                        }
                    }
                    ptr = ptr.GetNextInsertionPosition(LogicalDirection.Backward);
                }
            }
            // Counts blocks until the caret paragraph, starting at 1; blocks that are not
            // paragraphs still add to the count.
            int currentLine = 1;
            var current = textBoxScript.CaretPosition.Paragraph;
            foreach (var block in textBoxScript.Document.Blocks)
            {
                var paragraph = block as Paragraph;
                if (paragraph != null)
                {
                    if (paragraph == current)
                    {
                        break;
                    }
                }
                currentLine++;
            }
            LineColumn = string.Format("Line {0}", currentLine);
        }

        private void comboBoxSamples_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateInserts();
        }

        /// <summary>
        /// Cancel keeps the window open. Yes keeps it open if the save fails or its dialog is
        /// dismissed. No closes it and discards the edits.
        /// </summary>
        private void window_Closing(object sender, CancelEventArgs e)
        {
            if (m_isDocumentChanged)
            {
                MessageBoxResult result = MessageBox.Show(this, "Do you want to save the current script?", "Script changed", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (result == MessageBoxResult.Yes)
                {
                    e.Cancel = !saveCurrentDocument(false);
                }
            }
        }
        public static readonly DependencyProperty LineColumnProperty =
           DependencyProperty.Register("LineColumn", typeof(string), typeof(ScriptWindow), new PropertyMetadata("Line 0"));

        public string LineColumn
        {
            get { return (string)GetValue(LineColumnProperty); }
            set { SetValue(LineColumnProperty, value); }
        }

        /// <summary>
        /// Folder holding Default.cs; dialogs start here when no last directory is stored.
        /// </summary>
        private string m_documentFolder;
        /// <summary>
        /// Set in textBoxScript_PreviewKeyUp and used up in comboBoxmembers_SelectionChanged to
        /// insert a member automatically.
        /// </summary>
        private bool m_hasObjectFound;

        private void listBoxErrors_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var error = listBoxErrors.SelectedItem as CompilerError;
            if (error != null)
            {
                int currentLine = 1;
                foreach (var block in textBoxScript.Document.Blocks)
                {
                    var paragraph = block as Paragraph;
                    if (paragraph != null)
                    {
                        if (currentLine == error.Line)
                        {
                            textBoxScript.CaretPosition = paragraph.ContentStart;
                            textBoxScript.Focus();
                            break;
                        }
                        currentLine++;
                    }
                }
            }
        }
    }

}
