using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace TalvaTec
{
  /// <summary>
  ///   The Class implement command pattern to be used in software.
  /// </summary>
  public class GUICommandArg<TParameter> : NamedDependencyObject, ICommand
  {
    /// <summary>
    /// Declared at Error level, so the Information and Verbose events below are dropped unless
    /// configuration raises the level of the "GUICommand" source. Failures traced with id 1904 pass
    /// at this level.
    /// </summary>
    private static readonly TraceSource TRACECommand = new TraceSource("GUICommand", SourceLevels.Error);

    #region Fields

    public static readonly DependencyProperty DescriptionProperty =
      DependencyProperty.Register("Description", typeof(string), typeof(GUICommandArg<TParameter>));

    public static readonly DependencyProperty CannotDescritionProperty = DependencyProperty.Register(@"CannotDescrition",
       typeof(string), typeof(GUICommandArg<TParameter>), new UIPropertyMetadata(null));

    private string m_description;

    #endregion Fields
    /// <summary>
    /// Delegate defining the CanExecute event
    /// </summary>
    /// <param name="command"></param>
    /// <param name="executeParameter"></param>
    /// <param name="e"></param>
    public delegate void CanExecuteEvent(GUICommandArg<TParameter> command, TParameter executeParameter, GUICommandCanEventArgs<TParameter> e);
    /// <summary>
    /// Delegate defining the Execute event
    /// </summary>
    /// <param name="command"></param>
    /// <param name="executeParameter"></param>
    /// <param name="e"></param>
    public delegate void ExecuteEvent(GUICommandArg<TParameter> command, TParameter executeParameter, GUICommandExecuteEventArgs<TParameter> e);
    /// <summary>
    /// Delegate defining the ErrorEvent event
    /// </summary>
    /// <param name="command"></param>
    /// <param name="executeParameter"></param>
    /// <param name="errorMessage"></param>
    public delegate void ErrorEvent(GUICommandArg<TParameter> command, TParameter executeParameter, string errorMessage);
    /// <summary>
    /// Delegate defining the SuccessEvent event
    /// </summary>
    /// <param name="command"></param>
    /// <param name="executeParameter"></param>
    public delegate void SuccessEvent(GUICommandArg<TParameter> command, TParameter executeParameter);

    /// <summary>
    /// Delegate defining the BeforeExecute event
    /// </summary>
    public delegate void BeforeExecuteEvent(GUICommandArg<TParameter> command, TParameter executeParameter, GUICommandBeforeExecuteEventArgs<TParameter> e);

    /// <summary>
    /// Initializes a new instance of the <see cref="GUICommandArg{TParameter}"/> class.
    /// CanExecuteEvent, ExecuteEvent must be defined, other are optional.
    /// </summary>
    /// <param name="commandName">Name of the command.</param>
    /// <param name="description">Description in English</param>
    /// <param name="canExecuteEvent">The can execute event.</param>
    /// <param name="executeEvent">The execute event.</param>
    public GUICommandArg(string commandName, string description, CanExecuteEvent canExecuteEvent
      , ExecuteEvent executeEvent)
      : this(commandName, description, canExecuteEvent, executeEvent, null, null)
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GUICommandArg{TParameter}"/> class.
    /// CanExecuteEvent, ExecuteEvent must be defined, other are optional.
    /// </summary>
    /// <param name="commandName">Name of the command.</param>
    /// <param name="description">Description in English</param>
    /// <param name="canExecuteEvent">The can execute event.</param>
    /// <param name="executeEvent">The execute event.</param>
    /// <param name="errorEvent">The ErrorEvent event.</param>
    /// <param name="successEvent">The SuccessEvent event.</param>
    public GUICommandArg(string commandName, string description, CanExecuteEvent canExecuteEvent, ExecuteEvent executeEvent
       , ErrorEvent errorEvent, SuccessEvent successEvent)
      : this(commandName, description)
    {
      if (canExecuteEvent != null)
      {
        OnCanExecute += canExecuteEvent;
      }
      if (executeEvent != null)
      {
        OnExecute += executeEvent;
      }
      if (errorEvent != null)
      {
        OnError += errorEvent;
      }
      if (successEvent != null)
      {
        OnSuccess += successEvent;
      }
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="GUICommandArg{TParameter}"/> class.
    /// </summary>
    /// <param name="commandName">Name of the command.</param>
    /// <param name="description">Description in English</param>
    public GUICommandArg(string commandName, string description)
      : base(commandName)
    {
      // m_description keeps the text given here, so Description can be restored when
      // CannotDescrition is cleared back to null.
      Description = m_description = description;
      TRACECommand.TraceEvent(TraceEventType.Information, 1900, "The command [{0}] was created", Name);
    }

    /// <summary>
    /// executed when a DependencyProperty of NamedDependencyObject is changed.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      // Description shows the cannot-execute reason while one is set, and goes back to the
      // original text when it is null.
      if (e.Property == CannotDescritionProperty)
      {
        // an OnCanExecute handler sets it in CanExecute itself: asking again from here would not end
        if (OnCanExecute == null)
        {
          // Without a handler, CanExecute answers from CannotDescrition alone, so every change to
          // it must make bound controls query again.
          UpdateCommand();
        }
        if (CannotDescrition == null)
        {
          Description = m_description;
        }
        else
        {
          Description = CannotDescrition;
        }
      }
    }

    /// <summary>
    /// set or get the description of the command.
    /// </summary>
    public string Description
    {
      get
      {
        return (string)GetValue(DescriptionProperty);
      }
      set
      {
        SetValue(DescriptionProperty, value);
      }
    }

    /// <summary>
    /// stto or get description when command can`t be executed.
    /// </summary>
    public string CannotDescrition
    {
      get
      {

        return (string)GetValue(CannotDescritionProperty);
      }
      set
      {
        SetValue(CannotDescritionProperty, value);
      }
    }

    /// <summary>
    /// Call corresponding CanExecuteChanged event.
    /// </summary>
    public void UpdateCommand()
    {
      // Bound controls call CanExecute again when this fires. Nothing is raised when no one
      // subscribes.
      if (CanExecuteChanged != null)
      {
        CanExecuteChanged(this, new EventArgs());
      }
    }

    #region Event

    /// <summary>
    /// An argument for CanExecute events
    /// </summary>
    public class GUICommandCanEventArgs<TCommandParameter> : EventArgs
    {
      public GUICommandCanEventArgs(GUICommandArg<TCommandParameter> command, TCommandParameter executeParameter)
      {
        Command = command;
        ExecuteParameter = executeParameter;
        CanExecute = true;
        CannotDescrition = null;
      }

      public GUICommandArg<TCommandParameter> Command
      {
        get;
        private set;
      }

      /// <summary>
      /// The parameter that will be passed to the Execute event, when Execute called.
      /// </summary>
      public TCommandParameter ExecuteParameter
      {
        get;
        private set;
      }

      public bool CanExecute
      {
        get;
        private set;
      }

      public string CannotDescrition
      {
        get;
        private set;
      }

      /// <summary>
      /// Set CanExecute to false and set CannotDescrition message.
      /// </summary>
      /// <param name="reason">can`t execute reason</param>
      public void SetCannnotExecute(string reason, params object[] args)
      {
        // A null reason is ignored and leaves CanExecute true. Reasons build up with a space
        // between them: "A" then "B {0}" with 7 gives "A B 7". reason is a format string, so
        // literal braces must be doubled.
        if (reason == null)
        {
          return;
        }
        CanExecute = false;
        if (CannotDescrition == null)
        {
          CannotDescrition = string.Format(reason, args);
        }
        else
        {
          CannotDescrition += string.Format(" {0}", string.Format(reason, args));
        }
      }
    }

    /// <summary>
    ///   An argument for BeforeExecute events
    /// </summary>
    public class GUICommandBeforeExecuteEventArgs<TCommandParameter> : EventArgs
    {
      public GUICommandBeforeExecuteEventArgs(GUICommandArg<TCommandParameter> command, TCommandParameter executeParameter)
      {
        Command = command;
        ExecuteParameter = executeParameter;
        CanExecute = true;
        CannotDescrition = null;
      }

      public GUICommandArg<TCommandParameter> Command
      {
        get;
        private set;
      }

      /// <summary>
      /// The parameter that will be passed to the Execute event, when Execute called.
      /// </summary>
      public TCommandParameter ExecuteParameter
      {
        // Settable, unlike in the other argument classes. A BeforeExecute handler may replace the
        // parameter, and Execute then passes the new value to OnExecute, OnSuccess and OnError.
        get;
        set;
      }

      public bool CanExecute
      {
        get;
        private set;
      }

      public string CannotDescrition
      {
        get;
        private set;
      }

      /// <summary>
      /// Set CanExecute to false and set CannotDescrition message.
      /// </summary>
      /// <param name="reason">can`t execute reason</param>
      public void SetCannnotExecute(string reason, params object[] args)
      {
        if (reason == null)
        {
          return;
        }
        CanExecute = false;
        if (CannotDescrition == null)
        {
          CannotDescrition = string.Format(reason, args);
        }
        else
        {
          CannotDescrition += string.Format(" {0}", string.Format(reason, args));
        }
      }
    }

    /// <summary>
    ///   An argument for Eecute events
    /// </summary>
    public class GUICommandExecuteEventArgs<TCommandParameter> : EventArgs
    {
      public GUICommandExecuteEventArgs(GUICommandArg<TCommandParameter> command, TCommandParameter executeParameter)
      {
        Command = command;
        ExecuteParameter = executeParameter;
      }

      public GUICommandArg<TCommandParameter> Command
      {
        get;
        private set;
      }

      /// <summary>
      /// The parameter that will be passed to the Execute event, when Execute called.
      /// </summary>
      public TCommandParameter ExecuteParameter
      {
        get;
        private set;
      }
    }

    /// <summary>
    /// Defining a CanExecute event.
    /// </summary>
    public event CanExecuteEvent OnCanExecute;
    /// <summary>
    /// Defining a Execute event.
    /// </summary>
    public event ExecuteEvent OnExecute;
    /// <summary>
    /// (optional) Defining a OnError event.
    /// </summary>
    public event ErrorEvent OnError;
    /// <summary>
    /// (optional) Defining a OnSuccess event.
    /// </summary>
    public event SuccessEvent OnSuccess;
    /// <summary>
    /// Defining a CanExecuteChanged event.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// (optional) Defining a BeforeExecute event.
    /// </summary>
    public event BeforeExecuteEvent OnBeforeExecuteEvent;

    #endregion Event


    #region ICommand Members

    /// <summary>
    /// security mecanisme to be executed before calling Execute method.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    public bool CanExecute(object parameter)
    {
      // Each call starts from fresh arguments with CanExecute true. The outcome is stored in
      // CannotDescrition, which also updates Description through OnPropertyChanged.
      if (OnCanExecute != null)
      {
        // parameter must be a TParameter, or null when TParameter is a reference type. Anything
        // else makes the cast throw.
        GUICommandCanEventArgs<TParameter> arg = new GUICommandCanEventArgs<TParameter>(this, (TParameter)parameter);
        OnCanExecute(this, (TParameter)parameter, arg);
        if (arg.CanExecute)
        {
          CannotDescrition = null;
          TRACECommand.TraceEvent(TraceEventType.Verbose, 1902, 
            "The command [{0}] can be executed", Name);
        }
        else
        {
          CannotDescrition = arg.CannotDescrition;
          TRACECommand.TraceEvent(TraceEventType.Verbose, 1903, 
            "The command [{0}] can not be executed, because: {1}", Name, CannotDescrition);
        }
        return (arg.CanExecute);
      }
      // With no handler, the command is executable exactly when CannotDescrition is null, so code
      // can disable it by setting a reason.
      return (CannotDescrition == null);
    }

    /// <summary>
    /// Executed the command.
    /// </summary>
    /// <param name="parameter"></param>
    public void Execute(object parameter)
    {
      // Execute does not call CanExecute itself. With no OnExecute handler nothing runs and no
      // event is raised.
      if (OnExecute != null)
      {
        try
        {
          if (OnBeforeExecuteEvent != null)
          {
            GUICommandBeforeExecuteEventArgs<TParameter> beforeExecuteArgs = new GUICommandBeforeExecuteEventArgs<TParameter>(this, (TParameter)parameter);
            OnBeforeExecuteEvent(this, (TParameter)parameter, beforeExecuteArgs);
            // A stop here returns quietly: neither OnSuccess nor OnError is raised.
            if (!beforeExecuteArgs.CanExecute)
            {
              // Command stopped by BeforeExecute event
              return;
            }
            parameter = beforeExecuteArgs.ExecuteParameter;
          }
          OnExecute(this, (TParameter)parameter, new GUICommandExecuteEventArgs<TParameter>(this, (TParameter)parameter));
          // OnSuccess runs inside the try, so an exception from it, like one from BeforeExecute or
          // OnExecute, is also reported through OnError.
          if (OnSuccess != null)
          {
            OnSuccess(this, (TParameter)parameter);
          }
        }
        catch (Exception e)
        {
          // The exception is not rethrown, and only its message is passed on. An exception thrown
          // by OnError itself reaches the caller.
          if (OnError != null)
          {
            OnError(this, (TParameter)parameter, e.Message);
          }
          else
          {
            TRACECommand.TraceEvent(TraceEventType.Error, 1904, "The command [{0}] failed: {1}", Name, e.Message);
          }
        }
      }
    }
    #endregion ICommand Members
  }
}
