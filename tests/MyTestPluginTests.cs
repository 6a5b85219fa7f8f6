/*
 * Each test checks MyTestPlugin through host sessions and mostly enters its state through the home
 * menu's item at index 1. Tests that need the TV server wrap the session in a TvAccessServer on
 * port 4322, seeded with tag=value settings. That server's Log records the calls it served.
 * Without the server, the plug-in logs an error and falls back to defaults, as the last test
 * shows.
 */
using Xunit;

namespace Tests
{
  public class MyTestPluginTests : HostTest
  {
    /// <summary>
    /// The home menu's item that leads to MyTestPlugin's state.
    /// </summary>
    private const string Enter = "StartMenuModel.MenuItems[1]";

    [Fact]
    public void EnteringFromTheHomeMenuLoadsTheSettingsTextsAndTheTvServerSetting()
    {
      // The server is seeded with postRecordInterval=5, and disposing it kills its process when
      // the using block ends.
      using (new TvAccessServer("postRecordInterval=5"))
      {
        string[] output = Session(Enter, "MyTestPlugin.Status", "MyTestPlugin.Config_MySetting_String", "MyTestPlugin.Config_MySetting_Key");
        Assert.Contains("Screen: hello_world", Lines(output[1]));
        // Status right after entering already shows the seeded value, so the plug-in reads it from
        // the server on entry.
        Assert.Equal("Read TV server id=0  Tag=postRecordInterval  Value=5", output[2].Trim());
        Assert.Equal("MySetting_String: MyString", output[3].Trim());
        Assert.Equal("The Pause key presses the function button", output[4].Trim());
      }
    }

    [Fact]
    public void ChangeHelloWorldStringTogglesBetweenTheTwoTexts()
    {
      string[] output = Session(Enter, "MyTestPlugin.ChangeHelloWorldString", "MyTestPlugin.HelloString",
          "MyTestPlugin.ChangeHelloWorldString", "MyTestPlugin.HelloString");
      Assert.Equal("Hello again!", output[3].Trim());
      Assert.Equal("Hello World!", output[5].Trim());
    }

    [Fact]
    public void PushDeactivatesTheModelAndPopReactivatesAndReloadsIt()
    {
      // Index 2 pushes and deactivates, index 3 shows the pushed state, and index 4 pops; the pop
      // reactivates the model and runs OnPageLoad again.
      string[] output = Session(Enter, "MyTestPlugin.PushButtonFunction", "state", "MyTestPlugin.PopButtonFunction", "state");
      Assert.Contains("MyTestPlugin:Deactivate:", output[2]);
      Assert.Contains("Stack: Home > My Test Plugin > To hello world", Lines(output[3]));
      Assert.Contains("MyTestPlugin:Reactivate:", output[4]);
      Assert.Contains("[Debug] MyTestPlugin:OnPageLoad()", Lines(output[4]));
      Assert.Contains("Stack: Home > My Test Plugin", Lines(output[5]));
    }

    [Fact]
    public void ClosingTheOkDialogPutsItsResultIntoStatus()
    {
      // The typed line "dialog Ok" closes the open dialog with Ok, and the result appears in
      // Status at index 4.
      string[] output = Session(Enter, "MyTestPlugin.OKDialogFunction", "dialog Ok", "MyTestPlugin.Status");
      Assert.Contains("Dialog: Simple OK dialog: Press OK to close this dialog", Lines(output[2]));
      Assert.Equal("Dialog closed with Ok", output[4].Trim());
    }

    [Fact]
    public void AMenuChoiceIsWrittenToTheTvServerAndReadBack()
    {
      using (TvAccessServer server = new TvAccessServer("postRecordInterval=5"))
      {
        // Indices: 2 opens the menu, 3 lists it, 4 chooses an item, 5 prints the stack, 6 and 7
        // push and pop, and 8 reads Status.
        string[] output = Session(Enter, "MyTestPlugin.SimpleMenuDialog", "MyTestPlugin.MenuItems", "MyTestPlugin.MenuItems[4]",
            "state", "MyTestPlugin.PushButtonFunction", "MyTestPlugin.PopButtonFunction", "MyTestPlugin.Status");
        Assert.Contains("Dialog: SimpleDialogMenu", Lines(output[2]));
        // The items count up by 3 from 0, so choosing index 4 picks 12.
        Assert.Equal(new[] { "[0] Name=0", "[1] Name=3", "[2] Name=6", "[3] Name=9", "[4] Name=12", "[5] Name=15" }, Lines(output[3]));
        Assert.Contains("Dialog closed: SimpleDialogMenu", Lines(output[4]));
        // The choice is written to the server, and the pop at index 7 reloads the model, so Status
        // at index 8 reads back 12 instead of the seeded 5.
        Assert.Contains("WriteSetting postRecordInterval = 12", server.Log);
        Assert.DoesNotContain("SimpleDialogMenu", output[5]);
        Assert.Equal("Read TV server id=0  Tag=postRecordInterval  Value=12", output[8].Trim());
      }
    }

    [Fact]
    public void TheTextBoxDialogPresetsItsTextAndOkPutsTheEditedTextIntoStatus()
    {
      // Indices: 3 is the preset text, 4 is the display length, 5 assigns new text, 6 presses OK
      // and 7 reads Status.
      string[] output = Session(Enter, "MyTestPlugin.SimpleInputTextBoxDialog", "MyTestPlugin.InputTextBox", "MyTestPlugin.DisplayLength",
          "MyTestPlugin.InputTextBox = my text", "MyTestPlugin.SimpleInputTextBoxDialogOK", "MyTestPlugin.Status");
      Assert.Contains("Dialog: SimpleDialogTextBoxInput", Lines(output[2]));
      Assert.Equal("startstring", output[3].Trim());
      Assert.Equal("60", output[4].Trim());
      Assert.Equal("Text entered: my text", output[7].Trim());
    }

    [Fact]
    public void TheFunctionButtonAndThePauseKeyCountUp()
    {
      // One button press plus one Pause key press gives a count of 2; the Pause key is the default
      // MySetting_Key, as the first test shows.
      string[] output = Session(Enter, "MyTestPlugin.MyFunctionButton", "key Pause", "MyTestPlugin.FunctionButtonLabel");
      Assert.Equal("Function button pressed 2 times", output[4].Trim());
    }

    [Fact]
    public void ConfigurationEntriesSaveTheirSettingsAndLoadThemBack()
    {
      // The first session only saves the values; the second session starts a new host on the same
      // Config folder and reads them back.
      Session("config MySetting_String abc", "config MySetting_Bool yes", "config MySetting_Int 7", "config MySetting_Key F1");
      string[] output = Session("config MySetting_String", "config MySetting_Bool", "config MySetting_Int", "config MySetting_Key",
          Enter, "MyTestPlugin.Config_MySetting_String");
      Assert.Equal("MySetting_String = abc", output[1].Trim());
      // The value typed as "yes" comes back as "Yes".
      Assert.Equal("MySetting_Bool = Yes", output[2].Trim());
      Assert.Equal("MySetting_Int = 7", output[3].Trim());
      Assert.Equal("MySetting_Key = F1", output[4].Trim());
      Assert.Equal("MySetting_String: abc", output[6].Trim());
    }

    [Fact]
    public void OnlyAChangedMySettingStringTellsTheModel()
    {
      // Writing the value the setting already holds (MyString) sends no message, while a changed
      // value sends one and updates Status.
      string[] output = Session(Enter, "config MySetting_String MyString", "MyTestPlugin.Status",
          "config MySetting_String changed", "MyTestPlugin.Status");
      Assert.DoesNotContain("Channel=MyTestPluginMessages", output[2]);
      Assert.Equal("Ready", output[3].Trim());
      Assert.Contains("Dialog: Message Received: Channel=MyTestPluginMessages", Lines(output[4]));
      Assert.StartsWith("Configuration changed message received at ", output[5].Trim());
    }

    [Fact]
    public void TheStateTrackerShowsEachMessageAndLogsItsLifecycle()
    {
      // No state is entered here, so index 0 is the start itself, where the message model
      // activates. Index 2 disables the plug-in, and index 3 is the quit, where the shutdown is
      // logged.
      string[] output = Session("notify hello", "disable MyTestPlugin");
      Assert.Contains("[Debug] MyTestPluginMessageModel: Activated()", Lines(output[0]));
      Assert.Contains("Dialog: Message Received: Channel=NotificationService", Lines(output[1]));
      Assert.Contains("[Debug] MyTestPluginMessageModel :NotificationServiceMessaging received = hello", Lines(output[1]));
      Assert.Contains("[Debug] MyTestPluginMessageModel:  RequestEnd()", Lines(output[2]));
      Assert.Contains("[Debug] MyTestPluginMessageModel: Stop()", Lines(output[2]));
      Assert.Contains("[Debug] MyTestPluginMessageModel :ShuttingDown hurry to save your data", Lines(output[3]));
      Assert.Contains("[Debug] MyTestPluginMessageModel: Shutdown()", Lines(output[3]));
    }

    [Fact]
    public void TheModelLogsMessagesItsExitAndItsDisposal()
    {
      // Leaving the state with HomeNav only exits the model context; the model is disposed at the
      // quit (index 4), after it receives ShuttingDown.
      string[] output = Session(Enter, "notify hello", "OveryLayMenuModel.HomeNav");
      Assert.Contains("[Debug] NotificationServiceMessaging received = hello", Lines(output[2]));
      Assert.Contains("MyTestPlugin:ExitModelContext:", output[3]);
      Assert.Contains("[Debug] MyTestPlugin:OnMessageReceived()  New system message=ShuttingDown", Lines(output[4]));
      Assert.Contains("[Debug] MyTestPlugin:Dispose() - disposing", Lines(output[4]));
    }

    [Fact]
    public void WithTheTvServerUnreachableTheErrorIsLoggedAndTheRestGoesOn()
    {
      // With no server running, both the entry at index 1 and the menu choice at index 5 log the
      // error. The setting text, Status and the chosen item (6, at index 2) still come out as
      // usual.
      string[] output = Session(Enter, "MyTestPlugin.Config_MySetting_String", "MyTestPlugin.Status",
          "MyTestPlugin.SimpleMenuDialog", "MyTestPlugin.MenuItems[2]", "MyTestPlugin.Status");
      Assert.Contains("[Error] TV server localhost:4322 does not answer", output[1]);
      Assert.Equal("MySetting_String: MyString", output[2].Trim());
      Assert.Equal("Ready", output[3].Trim());
      Assert.Contains("[Error] TV server localhost:4322 does not answer", output[5]);
      Assert.Contains("Dialog closed: SimpleDialogMenu", Lines(output[5]));
      Assert.Equal("Menu item 6 chosen", output[6].Trim());
    }
  }
}
