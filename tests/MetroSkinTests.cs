/*
 * Each test drives the host through Session and checks the printed output by index: index 0 is the
 * start, index n is the nth typed line, and the last is the quit. HostTest's constructor gives
 * each test a fresh Config folder. Two sessions in one test therefore share saved settings, which
 * is how saving is checked. Tests that call Program.Start themselves pair it with Program.Quit in
 * a finally block.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MediaPortal;
using MediaPortal.Common;
using MediaPortal.Common.Messaging;
using MediaPortal.Common.Runtime;
using MediaPortal.UiComponents.SkinBase.Models;
using Xunit;

namespace Tests
{
  public class MetroSkinTests : HostTest
  {
    [Fact]
    public void BackgroundModelListsTheSwatchesAndShowsTheChosenOne()
    {
      // Output indices: 1 lists the swatches, 2 is the URI before any choice, 3 selects the swatch
      // at index 1, and 4 is the URI after that choice.
      string[] output = Session("BackgroundModel.BackGroundColors", "BackgroundModel.CurrentBackGroundURI",
          "BackgroundModel.BackgroundItemSelected BackgroundModel.BackGroundColors[1]", "BackgroundModel.CurrentBackGroundURI");
      string[] swatches = Lines(output[1]);
      // Only the trailing file name is compared, and the names are sorted first, so the test
      // depends neither on the full path nor on the order of the swatches.
      Assert.Equal(new[] { "Black.jpg", "Blue.jpg", "Red.jpg" }, swatches.Select(swatch => Regex.Match(swatch, @"\w+\.jpg$").Value).OrderBy(name => name));
      // The backreference \1 requires TileImgUri to equal Name, and Name must be a path under
      // HostFolder that contains SolidColors.
      foreach (string swatch in swatches)
        Assert.Matches(@"^\[\d\] Name=(" + Regex.Escape(HostFolder) + @".*SolidColors.*), TileImgUri=\1$", swatch);
      Assert.Equal("defaultBackground.jpg", output[2].Trim());
      // The greedy "Name=(.*)," stops at the last comma, so for "[1] Name=/x/Blue.jpg,
      // TileImgUri=/x/Blue.jpg" it yields "/x/Blue.jpg", the value the URI must equal after swatch
      // 1 is selected.
      Assert.Equal(Regex.Match(swatches[1], "Name=(.*),").Groups[1].Value, output[4].Trim());

      // The swatches are found from the plug-in's folder, not from the working folder.
      Capture(Program.Start);
      // The working folder changes after the start, so a listing equal to the earlier one shows
      // that the paths do not depend on it.
      Directory.SetCurrentDirectory(Path.GetTempPath());
      try
      {
        Assert.Equal(swatches, Lines(Capture(() => Program.Execute("BackgroundModel.BackGroundColors"))));
      }
      finally
      {
        Capture(Program.Quit);
      }
    }

    [Fact]
    public void TheMetroBackgroundEntrySavesTheBackgroundAndBackgroundModelShowsIt()
    {
      // The config entry comes after the swatch choice, so output[3] shows that its value replaces
      // the chosen swatch; the second session then reads the saved value back.
      string[] output = Session("BackgroundModel.BackgroundItemSelected BackgroundModel.BackGroundColors[0]",
          "config MetroBackground Red.jpg", "BackgroundModel.CurrentBackGroundURI");
      Assert.Equal("Red.jpg", output[3].Trim());
      Assert.Equal("MetroBackground = Red.jpg", Session("config MetroBackground")[1].Trim());
    }

    [Fact]
    public void HomeMenuTilesAreSetAgainOnAMenuReloadOnlyWhileTheSystemRuns()
    {
      // The file is written empty at first and deleted in the finally block, so later tests see
      // only the default tile.
      string picture = Path.Combine(HostFolder, "Plugins", "MetroSkin", "Skin", "MetroSkin", "images", "My Test Plugin.jpg");
      Capture(Program.Start);
      try
      {
        // Only lines starting with "[" are kept, because the capture may also hold log lines; with
        // no picture present, the plug-in tile uses defaultTileImg.jpg.
        Assert.Equal(new[] { "[0] Name=Settings, TileImgUri=Settings.jpg", "[1] Name=My Test Plugin, TileImgUri=defaultTileImg.jpg" },
            Lines(Capture(() => Program.Execute("StartMenuModel.MenuItems"))).Where(line => line.StartsWith("[")));
        File.WriteAllText(picture, "");
        // While the system is shutting down, the reload leaves the tile at its default even though
        // the picture now exists; once the system is running, the same reload picks the picture
        // up.
        ReloadMenuIn(SystemState.ShuttingDown);
        Assert.Contains("[1] Name=My Test Plugin, TileImgUri=defaultTileImg.jpg", Lines(Capture(() => Program.Execute("StartMenuModel.MenuItems"))));
        ReloadMenuIn(SystemState.Running);
        Assert.Contains("[1] Name=My Test Plugin, TileImgUri=My Test Plugin.jpg", Lines(Capture(() => Program.Execute("StartMenuModel.MenuItems"))));
      }
      finally
      {
        File.Delete(picture);
        Capture(Program.Quit);
      }
    }

    /// <summary>
    /// Switches the system state, then sends MenuItemsReloaded as the menu does after it rebuilds.
    /// </summary>
    private static void ReloadMenuIn(SystemState state)
    {
      // The broker is cast to MessageBroker because WaitIdle belongs to that class.
      MessageBroker messageBroker = (MessageBroker)ServiceRegistration.Get<IMessageBroker>();
      Capture(() =>
      {
        ((SystemStateService)ServiceRegistration.Get<ISystemStateService>()).SwitchSystemState(state);
        messageBroker.Send(MenuModelMessaging.CHANNEL, new SystemMessage(MenuModelMessaging.MessageType.MenuItemsReloaded));
        // Blocks until the message has been handled, so the next MenuItems read sees its effect.
        messageBroker.WaitIdle();
      });
    }

    [Fact]
    public void ExpandersOpenOnePanelAtATimeAndClosingDropsTheMenuGrid()
    {
      // Opening the right panel after the top one hides the top one (index 3); a second right
      // click closes it and moves MenuGridZIndex from 100 to -1 (indices 5 and 8).
      string[] output = Session("OveryLayMenuModel.TopExpanderClick", "OveryLayMenuModel.RightExpanderClick x",
          "OveryLayMenuModel.TopScreenOptionsVisibility", "OveryLayMenuModel.RightSidemenuVisibility", "OveryLayMenuModel.MenuGridZIndex",
          "OveryLayMenuModel.RightExpanderClick x", "OveryLayMenuModel.RightSidemenuVisibility", "OveryLayMenuModel.MenuGridZIndex",
          "OveryLayMenuModel.BottomExpanderClick", "OveryLayMenuModel.BottomScreenOptionsVisibility");
      Assert.Equal("Hidden", output[3].Trim());
      Assert.Equal("Visible", output[4].Trim());
      Assert.Equal("100", output[5].Trim());
      Assert.Equal("Hidden", output[7].Trim());
      Assert.Equal("-1", output[8].Trim());
      Assert.Equal("Visible", output[10].Trim());
    }

    [Fact]
    public void HomeNavGoesBackHomeAndSettingsNavOpensTheSettings()
    {
      // The overlay is first used where the menu has no "Settings" item: SettingsNav does nothing.
      string[] output = Session("StartMenuModel.MenuItems[1]", "MyTestPlugin.PushButtonFunction", "OveryLayMenuModel.SettingsNav",
          "OveryLayMenuModel.HomeNav", "state", "OveryLayMenuModel.SettingsNav", "state");
      // Index 3 is SettingsNav inside the plug-in's state, index 4 HomeNav, index 5 the stack,
      // index 6 SettingsNav from home and index 7 the stack.
      Assert.DoesNotContain("Error", output[3]);
      Assert.Contains("MyTestPlugin:ExitModelContext:", output[4]);
      Assert.Contains("Stack: Home", Lines(output[5]));
      Assert.Contains("Stack: Home > Settings", Lines(output[7]));
    }

    [Fact]
    public void UserLoginModelShowsTheUserName()
    {
      // Index 1 is the only typed line.
      Assert.Equal("Your Name", Session("UserLoginModel.MetroCurrentUser")[1].Trim());
    }
  }
}
