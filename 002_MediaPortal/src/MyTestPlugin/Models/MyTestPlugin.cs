using System;
using System.Collections.Generic;
using System.ServiceModel; 

using MediaPortal.Common.Commands;          // for ICommand
using MediaPortal.Common.General;           // for WProperty
using MediaPortal.Common;                  // for IServerNotifications
using MediaPortal.Common.Runtime;          // for SystemMessaging
using MediaPortal.UI.Presentation.Models;   // IworkflowModel
using MediaPortal.UI.Presentation.Workflow; // for NavigationContext
using MediaPortal.Common.Settings;          // For the settings manager
using MediaPortal.Common.Messaging;

using MediaPortal.UI.Presentation.Screens;
using MediaPortal.UI.Control.InputManager;
using MediaPortal.UI.Presentation.Actions;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.Plugins.MyTestPlugin.Settings;
using MediaPortal.Plugins.MyTestPlugin.MPExtended;
using MediaPortal.Common.Logging;

namespace MyTestPlugin.Models
{
  /// <summary>
  /// Workflow model for the demo screens. Bound properties are WProperty instances so the skin sees
  /// every change; the static _instance lets the static message handler reach the live model.
  /// </summary>
  public class MyTestPlugin : IWorkflowModel, IDisposable
  {
      /// <summary>
      /// Must stay in step with MYTESTPLUGIN_MODEL_ID, which is parsed from this string.
      /// </summary>
      public const string MYTESTPLUGIN_MODEL_ID_STR = "023c44f2-3329-4781-9b4a-c974444c0b0d";

      #region Private fields
      /// <summary>
      /// Toggle state for ChangeHelloWorldString; false shows TOGGLE_BUTTON_1_RESOURCE, true shows
      /// TOGGLE_BUTTON_2_RESOURCE.
      /// </summary>
      private bool ButtonWasPressed = false;
      /// <summary>
      /// Shown in the function button label; incremented by the button and by the Pause key
      /// binding.
      /// </summary>
      private int Counter = 0;
      /// <summary>
      /// Created and started in the constructor and shut down in Dispose.
      /// </summary>
      protected AsynchronousMessageQueue _messageQueue;
      private ILogger mylogger = ServiceRegistration.Get<ILogger>();
      private IScreenManager screenManager = ServiceRegistration.Get<IScreenManager>();
      /// <summary>
      /// Holds only the most recent OK dialog watcher; a new dialog replaces the reference, and
      /// Dispose releases whichever one is current.
      /// </summary>
      protected DialogCloseWatcher _dialogCloseWatcher = null;
      private IInputManager myinputManager = ServiceRegistration.Get<IInputManager>();
      /// <summary>
      /// Stays null until SimpleMenuDialog builds it, so MenuItems returns null before the first
      /// menu is opened.
      /// </summary>
      private ItemsList _menuItems = null;
      protected readonly AbstractProperty _helloStringProperty;
      protected readonly AbstractProperty _functionButtonLabelProperty;
      protected readonly AbstractProperty _config_MySetting_StringProperty;
      protected readonly AbstractProperty _statusProperty;
      protected readonly AbstractProperty _config_MySetting_KeyProperty;
      protected readonly AbstractProperty _inputTextBoxProperty;
      protected readonly AbstractProperty _displayLengthProperty;
      //One instance of the class
      private static MyTestPlugin _instance;
      /// <summary>
      /// The shown code never locks on this object.
      /// </summary>
      protected object _syncObj = new object();
      #endregion

      #region Constants

      /// <summary>
      /// Screens that are used in the model.
      /// </summary>
      protected const string SIMPLE_DIALOG_MENU_SCREEN = "SimpleDialogMenu";
      /// <summary>
      /// Screen and resource names must match the skin files and language resources exactly; a typo
      /// shows the raw key or no screen at all.
      /// </summary>
      protected const string SIMPLE_INPUT_TEXT_BOX_SCREEN = "SimpleDialogTextBoxInput";

      //Resources
      protected const string TOGGLE_BUTTON_1_RESOURCE = "[MyTestPlugin.ToggleButton1]";
      protected const string TOGGLE_BUTTON_2_RESOURCE = "[MyTestPlugin.ToggleButton2]";
      protected const string FUNCTION_BUTTON_RESOURCE = "[MyTestPlugin.FunctionButton]";
      protected const string CONFIG_MYSETTING_STRING_RESOURCE = "[MyTestPlugin.ConfigMySettingString]";
      protected const string CONFIG_MYSETTING_KEY_RESOURCE = "[MyTestPlugin.ConfigMySettingKey]";
      protected const string MENU_ITEM_RESOURCE = "[SimpleDialogMenu.MenuItem]";
      protected const string SIMPLE_DIALOG_OK_HEADER = "[SimpleOKDialog.Header]";
      protected const string SIMPLE_DIALOG_OK_TEXT = "[SimpleOKDialog.Text]";
      protected const string STATUS_READY_RESOURCE = "[Status.Ready]";
      protected const string STATUS_MESSAGE_RECEIVED_RESOURCE = "[Status.MessageReceived]";
      protected const string STATUS_DIALOG_RESULT_RESOURCE = "[Status.DialogResult]";
      protected const string STATUS_MENU_DIALOG_RESOURCE = "[Status.MenuDialog]";
      protected const string STATUS_INPUTTEXTBOX_DIALOG_RESOURCE = "[Status.InputTextBoxDialog]";

      // Model GUID
      public static readonly Guid MYTESTPLUGIN_MODEL_ID = new Guid(MYTESTPLUGIN_MODEL_ID_STR);

      #endregion

      #region Ctor
      
      /// <summary>
      /// Constructor
      /// </summary>
      public MyTestPlugin()
      {
        // Debug notifications
        mylogger.Debug("MyTestPlugin:MyTestPlugin(): Constructor called");

        // Model is singleton - last initialization wins
        _instance = this;                           

        // Init Properties
        _helloStringProperty = new WProperty(typeof(string), TOGGLE_BUTTON_1_RESOURCE);
        // Initial values are resource keys, which the skin localizes when it displays them.
        _functionButtonLabelProperty = new WProperty(typeof(string), FUNCTION_BUTTON_RESOURCE);
        _config_MySetting_StringProperty = new WProperty(typeof(string), CONFIG_MYSETTING_STRING_RESOURCE);
        _statusProperty = new WProperty(typeof(string), STATUS_READY_RESOURCE);
        _config_MySetting_KeyProperty = new WProperty(typeof(string), CONFIG_MYSETTING_KEY_RESOURCE);
        // DisplayLength starts at 32 here; SimpleInputTextBoxDialog raises it to 60 each time the
        // dialog opens.
        _inputTextBoxProperty = new WProperty(typeof(string), "");
        _displayLengthProperty = new WProperty(typeof(int), 32);

        // Bind to MyTestPlugin messaging
        _messageQueue = new AsynchronousMessageQueue(this, new String[] { MyTestPluginMessaging.CHANNEL,
                                                                          SystemMessaging.CHANNEL,
                                                                          "NotificationService"});
        // The handler is attached before Start so the first message delivered is not missed.
        _messageQueue.MessageReceived += OnMessageReceived;
        _messageQueue.Start();

        // PAUSE as keyboard shortcut
        myinputManager.AddKeyBinding(Key.Pause, delegate() { MyFunctionButton(); });
      }

      #endregion
      #region Properties

      /// <summary>
      /// Gets or sets the "Hello World!" string.
      /// </summary>
      public string HelloString
      {
        // These casts assume that only values of the registered type are stored: string here and
        // int for DisplayLength.
        get { return (string)_helloStringProperty.GetValue(); }
        set { _helloStringProperty.SetValue(value); }
      }


      /// <summary>
      /// Gets or sets the Function Button  string.
      /// </summary>
      public string FunctionButtonLabel
      {
        get { return (string)_functionButtonLabelProperty.GetValue(); }
        set { _functionButtonLabelProperty.SetValue(value); }
      }

      /// <summary>
      /// Gets or sets the Configuration string.
      /// </summary>
      public string Config_MySetting_String
      {
        get { return (string)_config_MySetting_StringProperty.GetValue(); }
        set { _config_MySetting_StringProperty.SetValue(value); }
      }

      /// <summary>
      /// Gets or sets the Status string.
      /// </summary>
      public string Status
      {
        get { return (string)_statusProperty.GetValue(); }
        set { _statusProperty.SetValue(value); }
      }
      /// <summary>
      /// Gets or sets the Configuration Button Key string.
      /// </summary>
      public string Config_MySetting_Key
      {
        get { return (string)_config_MySetting_KeyProperty.GetValue(); }
        set { _config_MySetting_KeyProperty.SetValue(value); }
      }

      /// <summary>
      /// Gets or sets the InputTextBox string.
      /// </summary>
      public string InputTextBox
      {
        get { return (string)_inputTextBoxProperty.GetValue(); }
        set { _inputTextBoxProperty.SetValue(value); }
      }

      /// <summary>
      /// Gets or sets the DisplayLength of the Input TextBox string.
      /// </summary>
      public int DisplayLength
      {
        get { return (int)_displayLengthProperty.GetValue(); }
        set { _displayLengthProperty.SetValue(value); }
      }
      /// <summary>
      /// Gets the list of available menu items.
      /// </summary>
      public ItemsList MenuItems
      {
        get { return _menuItems; }
      }

      /// <summary>
      /// Exposes the HelloStringProperty so the skin can bind to it.
      /// </summary>
      public AbstractProperty HelloStringProperty
      {
        get { return _helloStringProperty; }
      }

      /// <summary>
      /// Exposes the FunctionButtonStringLabelProperty so the skin can bind to it.
      /// </summary>
      public AbstractProperty FunctionButtonLabelProperty
      {
        get { return _functionButtonLabelProperty; }
      }

      /// <summary>
      /// Exposes the Config_MySetting_String so the skin can bind to it.
      /// </summary>
      public AbstractProperty Config_MySetting_StringProperty
      {
        get { return _config_MySetting_StringProperty; }
      }

      /// <summary>
      /// Exposes the StatusProperty so the skin can bind to it.
      /// </summary>
      public AbstractProperty StatusProperty
      {
        get { return _statusProperty; }
      }

      /// <summary>
      /// Exposes the Config_MySetting_Key so the skin can bind to it.
      /// </summary>
      public AbstractProperty Config_MySetting_KeyProperty
      {
        get { return _config_MySetting_KeyProperty; }
      }

      /// <summary>
      /// Exposes the Bang InputTextBox so the skin can bind to it.
      /// </summary>
      public AbstractProperty InputTextBoxProperty
      {
        get { return _inputTextBoxProperty; }
      }    

      /// <summary>
      /// Exposes teh DisplayLength to the Input TextBox so the skin can bind to it.
      /// </summary>
      public AbstractProperty DisplayLengthProperty
      {
        get { return _displayLengthProperty; }
      }

      #endregion

      #region Functions
      
      /// <summary>
      /// The message that is received is the msg text.
      /// </summary>
      /// <param name="text"></param>
      private void MessageFunction(string text)
      {
        // Setting Status raises a property change, so the skin updates the status text.
        Status = text; 
      }

      /// <summary>
      /// Upon receiving a message, this thread echoes it in the status.
      /// </summary>
      /// <param name="queue"></param>
      /// <param name="message"></param>
      private static void OnMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
      {
        // Static handler, so it gets its own logger and reaches the model through _instance.
        ILogger mylogger = ServiceRegistration.Get<ILogger>();
        mylogger.Debug("MyTestPlugin:OnMessageReceived()  new message channel =" + message.ChannelName + "");

        if (message.ChannelName == MyTestPluginMessaging.CHANNEL)
        {
          // Only ConfigurationChanged is handled; other message types on this channel are ignored.
          switch ((MyTestPluginMessaging.MessageType)message.MessageType)
          {
            case MyTestPluginMessaging.MessageType.ConfigurationChanged:
              mylogger.Debug("MyTestPlugin:OnMessageReceived()  MyTestPluginMessaging.MessageType ConfigurationChanged received at " + DateTime.Now.ToString());
              // The current time is passed as the format argument of the status resource, so the
              // resource is expected to contain a {0} placeholder.
              String formatted_string = MediaPortal.Common.Localization.LocalizationHelper.Translate(STATUS_MESSAGE_RECEIVED_RESOURCE, DateTime.Now.ToString());
              mylogger.Debug("MyTestPlugin:OnMessageReceived()  formatted_string =" + formatted_string);
              // Goes to the last constructed instance, which is not necessarily the one whose
              // queue received the message.
              _instance.MessageFunction(formatted_string);
            break;
          }
        }
        else if (message.ChannelName == SystemMessaging.CHANNEL)
        {
          // Assumes system messages carry a "NewState" entry; a missing key throws inside the
          // handler.
          mylogger.Debug("MyTestPlugin:OnMessageReceived()  New system message=" + message.MessageData[SystemMessaging.NEW_STATE].ToString());
        }
        else if (message.ChannelName == "NotificationService")
        {
          // Assumes a "Notification" entry in the message data.
          mylogger.Debug("NotificationServiceMessaging received = " + message.MessageData["Notification"].ToString());

        }
      } 
      #endregion  
  
      #region Button and Menu functions
      /// <summary>
      /// Changes the HelloWorldString Property value.  Called by a button.
      /// </summary>
      public void ChangeHelloWorldString()
      {
        // Flips on every call, so two presses restore the original label.
        ButtonWasPressed = !ButtonWasPressed;

        //notes what has been pressed
        mylogger.Debug("MyTestPlugin:ChangeHelloWorldString(): ButtonWasPressed =" + ButtonWasPressed.ToString() + "");

        // Just simple toggling
        if (ButtonWasPressed)
          HelloString = TOGGLE_BUTTON_2_RESOURCE;
        else
          HelloString = TOGGLE_BUTTON_1_RESOURCE;

        //announces what it was changed to
        mylogger.Debug("MyTestPlugin:ChangeHelloWorldString(): HelloString changed to: " + HelloString);
        // Logs the predecessor navigation state; that method catches its own exceptions, so this
        // call cannot break the toggle.
        DebugPreviousState();
        
      }
      /// <summary>
      /// Pushes "hello world" screen
      /// </summary>
      public void PushButtonFunction()
      {
        mylogger.Debug("MyTestPlugin:PushButtonFunction()");
        
        // Each push uses a new state id from Guid.NewGuid, so repeated pushes stack separate
        // transient states.
        IWorkflowManager workflowManager = ServiceRegistration.Get<IWorkflowManager>();
        String name = "Push to Hello World Screen";              // Just an identifying name
        String displayLabel = "To hello world";                 // Text to be shown in GUI
        String mainScreen = "hello_world";              // Main skin file that is to be shown
        // This GUID is the model reference of the pushed state; it is not MYTESTPLUGIN_MODEL_ID,
        // so the hello_world screen is tied to that other model.
        Guid my_guid = new Guid("D5CD9D35-1B36-4ede-8BED-A4FB658F27BD");          // Reference to our model
        // Prepare a new state for the navigation stack
        WorkflowState newState = new WorkflowState(Guid.NewGuid(), name, displayLabel, true,
            mainScreen, false, true, my_guid, WorkflowType.Workflow);
        // Push the new state - passing NULL for additional navigation parameters
        workflowManager.NavigatePushTransient(newState, null);
      
      }
      /// <summary>
      /// Pops screen
      /// </summary>
      public void PopButtonFunction()
      {
        mylogger.Debug("MyTestPlugin:PopButtonFunction()");
       
        IWorkflowManager workflowManager = ServiceRegistration.Get<IWorkflowManager>();
        // Removes one state; at the root there is nothing to pop.
        workflowManager.NavigatePop(1);
      }
      /// <summary>
      /// Pops simple OKdialog
      /// </summary>
      public void OKDialogFunction()
      {
        mylogger.Debug("Before the OkDialog");
        IDialogManager dialogManager = ServiceRegistration.Get<IDialogManager>();
        // ShowDialog returns without waiting; the result comes later through the watcher below.
        Guid dialogHandle = dialogManager.ShowDialog(SIMPLE_DIALOG_OK_HEADER, 
                                                     SIMPLE_DIALOG_OK_TEXT, 
                                                     DialogType.OkDialog,
                                                     true,  
                                                     DialogButtonType.Ok);
        mylogger.Debug("After the OkDialog");
        // The callback runs when the dialog with this handle closes and writes the pressed button
        // into Status.
        _dialogCloseWatcher = new DialogCloseWatcher(this, dialogHandle, delegate(DialogResult dialogResult)
          {
            Status = MediaPortal.Common.Localization.LocalizationHelper.Translate(STATUS_DIALOG_RESULT_RESOURCE, dialogResult.ToString());
            return true;
          });    
        
      }

      /// <summary>
      /// Opens a Menu Dialog
      /// </summary>
      public void SimpleMenuDialog()
      {

        // Prepare items list
        // First some dummy item
        _menuItems = new ItemsList();
        // Six items labelled 0, 3, 6, 9, 12 and 15, so i*3 for i = 0..5.
        for (int i = 0; i < 6; ++i)
        {
           // This has to be done to force new scope and make new variable every pass.
          ListItem myitem = new ListItem();  
          // The label text is later written to the TV server as the postRecordInterval value.
          myitem.SetLabel("Name", (i*3).ToString() );
          // Each loop iteration declares its own myitem, so each closure captures its own item and
          // not the last one.
          myitem.Command = new MethodDelegateCommand(delegate()
                  {
                    MenuItemSelected(myitem);
                    IScreenManager screenManager = ServiceRegistration.Get<IScreenManager>();
                    // Closes the menu after the selection has been handled, including any server
                    // write.
                    screenManager.CloseTopmostDialog();
                  });

          // The list is rebuilt on every call, replacing the earlier items.
          _menuItems.Add(myitem);
        }
        
        // Pass the new config to the list gui  
        MenuItems.FireChange();
        // Show it
        screenManager.ShowDialog(SIMPLE_DIALOG_MENU_SCREEN);
      }

      /// <summary>
      /// Shows the chosen value in Status and writes it to the first connected TV server as the
      /// postRecordInterval setting.
      /// </summary>
      public void MenuItemSelected(ListItem myitem)
      {
        Status = MediaPortal.Common.Localization.LocalizationHelper.Translate(STATUS_MENU_DIALOG_RESOURCE, myitem.Labels["Name"].ToString());
        
        MyTestPluginMPExtendedProvider dataProvider = new MyTestPluginMPExtendedProvider();

        // new never returns null, so this check always passes.
        if (dataProvider != null)
        {
          try
          {
            // Fetch data from the service
            dataProvider.Init();

            // Filled by the provider through the out argument.
            List<ServerName> servers;
            dataProvider.GetConnectedServers(out servers);
            foreach (ServerName server in servers)
             {
               mylogger.Debug("Connected server=" + server.Name + " has index=" + server.ServerIndex);
             }
            // With no connected servers nothing is written, but the provider is still released.
            if (servers.Count > 0 )
            {
              // Only the first server in the list is changed.
              dataProvider.WriteSetting( servers[0].ServerIndex, "postRecordInterval", myitem.Labels["Name"].ToString() );
              String myString = "Read TV server id=" + servers[0].ServerIndex.ToString() + "  Tag=postRecordInterval  Value=" + myitem.Labels["Name"].ToString();
              mylogger.Debug(myString);
              MessageFunction(myString);
            }
          }
          catch (Exception ex)
          {
            // The message is logged twice, through the cached logger and through a fresh lookup.
            mylogger.Error("Error in getting data from tv server - exception is:" + ex.Message);
            ServiceRegistration.Get<ILogger>().Error(ex.Message);
          }
          finally
          {
            // Runs after an exception too, so the provider is always released.
            dataProvider.DeInit();
          }
        }
      }

      /// <summary>
      /// Opens a Simple INput Text Box
      /// </summary>
      public void SimpleInputTextBoxDialog()
      {
        // Preset text and width are applied before the dialog is shown, so the dialog opens with
        // them.
        InputTextBox = "startstring";
        DisplayLength = 60;
        
        // Show it
        screenManager.ShowDialog(SIMPLE_INPUT_TEXT_BOX_SCREEN);
      }

      // OK was pressed in the dialog to change the input text box
      public void SimpleInputTextBoxDialogOK()
      {
        // Reads InputTextBox, which the dialog's text box is expected to be bound to.
        Status = MediaPortal.Common.Localization.LocalizationHelper.Translate(STATUS_INPUTTEXTBOX_DIALOG_RESOURCE, InputTextBox);
      }
      #endregion

      #region Debugging functions

      /// <summary>
      /// debug function showing previous state on the stack
      /// </summary>
      public void DebugPreviousState()
      {
        try
        {
          IWorkflowManager myworkflowManager = ServiceRegistration.Get<IWorkflowManager>();
          // Predecessor is null at the root of the stack; the resulting exception is caught below
          // and logged.
          NavigationContext myPredNavigationContext = myworkflowManager.CurrentNavigationContext.Predecessor;

          mylogger.Debug("MyTestPlugin:DebugCurrentState():PredecessorNavigationContext.WorkflowState.Name =" + myPredNavigationContext.WorkflowState.Name);
          mylogger.Debug("MyTestPlugin:DebugCurrentState():PredecessorNavigationContext.WorkflowState.DisplayLabel =" + myPredNavigationContext.WorkflowState.DisplayLabel);
          mylogger.Debug("MyTestPlugin:DebugCurrentState():PredecessorNavigationContext.WorkflowState.StateId =" + myPredNavigationContext.WorkflowState.StateId);
          mylogger.Debug("MyTestPlugin:DebugCurrentState():PredecessorNavigationContext.WorkflowState.WorkflowModelId =" + myPredNavigationContext.WorkflowState.WorkflowModelId);
          mylogger.Debug("MyTestPlugin:DebugCurrentState():PredecessorNavigationContext.WorkflowState.WorkflowType =" + myPredNavigationContext.WorkflowState.WorkflowType);
        }
        catch (Exception e)
        {
          mylogger.Error("MyTestPlugin:DebugCurrentState():Error: exception=" + e.Message);
        }
      }
      #endregion

      #region Another customscreen function
      /// <summary>
      /// increments the counter show in function button
      /// </summary>
      public void MyFunctionButton()
      {
        // Unchecked int; wraps to negative after int.MaxValue presses.
        Counter++;
        mylogger.Debug("MyTestPlugin:ChangeHelloWorldString(): counter =" + Counter.ToString());

        // The counter fills the placeholder of the function button resource, e.g. a third press
        // formats it with 3.
        string myfunctionbuttonlabel = MediaPortal.Common.Localization.LocalizationHelper.Translate(FUNCTION_BUTTON_RESOURCE, Counter);
        mylogger.Debug("MyTestPlugin:ChangeHelloWorldString(): buttonlabel =" + myfunctionbuttonlabel);
        FunctionButtonLabel = myfunctionbuttonlabel;
      }

      /// <summary>
      /// this function is for for loading in the setting string and translating and then writing it to the const string resources
      /// needed to update the resource property.
      /// </summary>
      public void MyConfigLoadSettingExample()
      {
        // Loaded fresh on every call, so values saved in configuration appear on the next page
        // load.
        MyTestPluginSettings mypluginsettings = ServiceRegistration.Get<ISettingsManager>().Load<MyTestPluginSettings>();
        
        // The resource key is the format and the stored string is the argument.
        Config_MySetting_String = MediaPortal.Common.Localization.LocalizationHelper.Translate(CONFIG_MYSETTING_STRING_RESOURCE, mypluginsettings.MySetting_String);
        Config_MySetting_Key = MediaPortal.Common.Localization.LocalizationHelper.Translate(CONFIG_MYSETTING_KEY_RESOURCE);
      }

      #endregion

      #region IWorkflowModel Implementation
      /// <summary>
      /// Returns the GUID that represents this model.
      /// </summary>
      public Guid ModelId
      {
        get { return MYTESTPLUGIN_MODEL_ID; }
      }

      /// <summary>
      /// Checks if it is allowed to enter the MyTestPlugin Model.
      /// </summary>
      /// <param name="oldContext">The <see cref="NavigationContext"/> of the state to leave.</param>
      /// <param name="newContext">The <see cref="NavigationContext"/> used to enter the <see cref="IWorkflowModel"/>.
      /// This context can be changed by the model.</param>
      /// <returns><c>true</c>, if the <see cref="IWorkflowModel"/> accepts the call.</returns>
      public bool CanEnterState(NavigationContext oldContext, NavigationContext newContext)
      {
        // Always accepts entry; only logs the two contexts.
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:CanEnterState: oldContext.WorkflowModelId =" + oldContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:CanEnterState: oldContext.WorkflowState =" + oldContext.WorkflowState);
        logger.Debug("MyTestPlugin:CanEnterState: newContext.WorkflowModelId =" + newContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:CanEnterState: newContext.WorkflowState =" + newContext.WorkflowState);
        logger.Debug("");
        return true;
      }

      /// <summary>
      /// Is called, when the <see cref="IWorkflowModel"/> is entered the first time, for this context type. (ie when the model is set on the navigation stack
      /// </summary>
      /// <param name="oldContext">The <see cref="NavigationContext"/> of the state to leave.</param>
      /// <param name="newContext">The <see cref="NavigationContext"/> used to enter the <see cref="IWorkflowModel"/>.</param>
      public void EnterModelContext(NavigationContext oldContext, NavigationContext newContext)
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:EnterModelContext: oldContext.WorkflowModelId =" + oldContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:EnterModelContext: oldContext.WorkflowState =" + oldContext.WorkflowState);
        logger.Debug("MyTestPlugin:EnterModelContext: newContext.WorkflowModelId =" + newContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:EnterModelContext: newContext.WorkflowState =" + newContext.WorkflowState);
        logger.Debug("");
        // First entry runs the same loading as Reactivate.
        OnPageLoad(oldContext);
      }

      /// <summary>
      /// Is called, when the <see cref="IWorkflowModel"/> is exited the last time, for this context type.
      /// </summary>
      /// <param name="oldContext">The <see cref="NavigationContext"/> of the state to leave.</param>
      /// <param name="newContext">The <see cref="NavigationContext"/> used to enter the <see cref="IWorkflowModel"/>.</param>
      public void ExitModelContext(NavigationContext oldContext, NavigationContext newContext)
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:ExitModelContext: oldContext.WorkflowModelId =" + oldContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:ExitModelContext: oldContext.WorkflowState =" + oldContext.WorkflowState);
        logger.Debug("MyTestPlugin:ExitModelContext: newContext.WorkflowModelId =" + newContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:ExitModelContext: newContext.WorkflowState =" + newContext.WorkflowState);
        logger.Debug("");
        // Exit and Deactivate share OnPageDestroy, which only logs.
        OnPageDestroy(newContext);
      }

      /// <summary>
      /// Is called, when the <see cref="IWorkflowModel"/> gets the focus, but doesn't gets a new context pushed to the stack.
      /// </summary>
      /// <param name="oldContext">The <see cref="NavigationContext"/> of the state to leave.</param>
      /// <param name="newContext">The <see cref="NavigationContext"/> used to enter the <see cref="IWorkflowModel"/>.</param>
      /// <param name="push"><c>true</c>, if the new context was pushed.
      /// <c>false</c>, if the current context was upated. The model itsef doesn't know anything about its predecessot context.</param>
      public void ChangeModelContext(NavigationContext oldContext, NavigationContext newContext, bool push)
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:ChangeModelContext: oldContext.WorkflowModelId =" + oldContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:ChangeModelContext: oldContext.WorkflowState =" + oldContext.WorkflowState);
        logger.Debug("MyTestPlugin:ChangeModelContext: newContext.WorkflowModelId =" + newContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:ChangeModelContext: newContext.WorkflowState =" + newContext.WorkflowState);
        logger.Debug("");
      }

      /// <summary>
      /// Is called, when the <see cref="IWorkflowModel"/> gets the focus, but doesn't gets a new context pushed to the stack.
      /// </summary>
      /// <param name="oldContext">The <see cref="NavigationContext"/> of the state to leave.</param>
      /// <param name="newContext">The <see cref="NavigationContext"/> used to enter the <see cref="IWorkflowModel"/>.</param>
      public void Deactivate(NavigationContext oldContext, NavigationContext newContext)
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:Deactivate: oldContext.WorkflowModelId =" + oldContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:Deactivate: oldContext.WorkflowState =" + oldContext.WorkflowState);
        logger.Debug("MyTestPlugin:Deactivate: newContext.WorkflowModelId =" + newContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:Deactivate: newContext.WorkflowState =" + newContext.WorkflowState);
        logger.Debug("");
        OnPageDestroy(newContext);
      }

      /// <summary>
      /// Is called, when the <see cref="IWorkflowModel"/> gets the focus back after another <see cref="IWorkflowModel"/> was on top.
      /// </summary>
      /// <param name="oldContext">The <see cref="NavigationContext"/> of the state to leave.</param>
      /// <param name="newContext">The <see cref="NavigationContext"/> used to enter the <see cref="IWorkflowModel"/>.
      /// This context can be changed by the model.</param>
      public void Reactivate(NavigationContext oldContext, NavigationContext newContext)
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:Reactivate: oldContext.WorkflowModelId =" + oldContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:Reactivate: oldContext.WorkflowState =" + oldContext.WorkflowState);
        logger.Debug("MyTestPlugin:Reactivate: newContext.WorkflowModelId =" + newContext.WorkflowModelId);
        logger.Debug("MyTestPlugin:Reactivate: newContext.WorkflowState =" + newContext.WorkflowState);
        logger.Debug("");
        OnPageLoad(oldContext);
      }

      /// <summary>
      /// Is called, when the <see cref="IWorkflowModel"/> gets the focus and there it should provide a list of actions, that fill the menu.
      /// </summary>
      /// <param name="context">The <see cref="NavigationContext"/> of the current state.</param>
      /// <param name="actions">Here the <see cref="IWorkflowModel"/> should add the list of <see cref="WorkflowAction"/>s to.</param>
      public void UpdateMenuActions(NavigationContext context, IDictionary<Guid, WorkflowAction> actions)
      {

        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:UpdateMenuActions: context.WorkflowModelId =" + context.WorkflowModelId);
        logger.Debug("MyTestPlugin:UpdateMenuActions: context.WorkflowState =" + context.WorkflowState);
        logger.Debug("");
      }

      /// <summary>
      /// Returns the new screen name, and how the sceen should be updated when the focus was switched to the <see cref="IWorkflowModel"/>.
      /// </summary>
      /// <param name="context">The <see cref="NavigationContext"/> of the current state.</param>
      /// <param name="screen">Name of the screen that should be activated.</param>
      /// <returns>A mode, how fast the screen should be switched.</returns>
      public ScreenUpdateMode UpdateScreen(NavigationContext context, ref String screen)
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();

        logger.Debug("MyTestPlugin:UpdateScreen: context.WorkflowModelId =" + context.WorkflowModelId);
        logger.Debug("MyTestPlugin:UpdateScreen: context.WorkflowState =" + context.WorkflowState);
        logger.Debug("MyTestPlugin:UpdateScreen: screen =" + screen);
        logger.Debug("");
        // The screen name is left unchanged; the workflow manager picks the update mode.
        return ScreenUpdateMode.AutoWorkflowManager;
      }

      /// <summary>
      /// Releases all resources that are used by this <see cref="IWorkflowModel"/>
      /// </summary>
      public void Dispose()
      {
        ILogger logger = ServiceRegistration.Get<ILogger>();
        logger.Debug("MyTestPlugin:Dispose() - disposing");

        // Free messaging resources        
        if (_messageQueue != null)
          _messageQueue.Shutdown();

        // Release the dialog close watcher - if the model isn't running, not to worry about resources
        if (_dialogCloseWatcher != null)
        {
          _dialogCloseWatcher.Dispose();
          _dialogCloseWatcher = null;
        }
        if (myinputManager != null)
          myinputManager.RemoveKeyBinding(Key.Pause); 

      }

      /// <summary>
      /// call back on page load
      /// </summary>
      /// <param name="oldContext"></param>
      public void OnPageLoad(NavigationContext oldContext)
      {
        mylogger.Debug("MyTestPlugin:OnPageLoad()");
        // Refreshes the config labels first, so they update even if the TV server call below
        // fails.
        MyConfigLoadSettingExample();

        // Example how to fetch data from tv server
        mylogger.Debug("Reading TV database setting");
        MyTestPluginMPExtendedProvider dataProvider = new MyTestPluginMPExtendedProvider();
        // new never returns null, so this check always passes.
        if (dataProvider != null)
        {
          try
          {
            // Fetch data from the service
            dataProvider.Init();

            List<ServerName> servers;
            dataProvider.GetConnectedServers(out servers);
            foreach (ServerName server in servers)
            {
              mylogger.Debug("Connected server=" + server.Name + " has index=" + server.ServerIndex);
            }
            Setting setting;
            if (servers.Count > 0)
            {
              // The empty string is the third argument to ReadSetting alongside the tag.
              dataProvider.ReadSetting(servers[0].ServerIndex, "postRecordInterval", "", out setting );
              // Only runs when a server exists, so setting is assigned before use.
              String myString = "Read TV server id=" + setting.ServerIndex.ToString() + "  Tag=" + setting.Tag +"  Value=" + setting.Value;
              mylogger.Debug(myString);
              MessageFunction(myString);
            }
          }
          catch (Exception ex)
          {
            mylogger.Error("Error in getting data from tv server - exception is:" + ex.Message);
            ServiceRegistration.Get<ILogger>().Error(ex.Message);
          }
          finally
          {
            // Runs after an exception too, just as in MenuItemSelected.
            dataProvider.DeInit();
          }
        }
      }
      /// <summary>
      /// called on page exist
      /// </summary>
      /// <param name="newContext"></param>
      public void OnPageDestroy(NavigationContext newContext)
      {
        mylogger.Debug("MyTestPlugin:OnPageDestroy()");
      }

      #endregion
    }
}
