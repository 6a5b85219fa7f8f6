/*
 * Extends the start menu with three slide-out panels (top, right and bottom), whose visibility
 * reaches the skin as the strings "Hidden" or "Visible", plus a z-index for the menu grid. The
 * base constructor has already assigned tile images and subscribed to menu reloads before this
 * constructor hides all three panels and adds the skin channel. Each expander click toggles its
 * own panel: opening one hides the other two and lifts the grid to z-index 100, and closing it
 * drops the grid to -1. HomeNav and SettingsNav run the first workflow navigation item and the
 * Settings menu item.
 */
using System;
using MediaPortal.Common.General;
using MediaPortal.UiComponents.SkinBase.Models;
using MediaPortal.UI.Presentation.Screens;
using MediaPortal.Common;
using MediaPortal.Common.Commands;
using MediaPortal.Common.Logging;
using MediaPortal.Common.PluginManager;
using MediaPortal.Common.Settings;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.UI.Presentation.Workflow;
using MediaPortal.Common.Messaging;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.Common.Localization;
using MediaPortal.UI.SkinEngine.SpecialElements.Controls;

namespace MediaPortal.UiComponents.MetroSkin.Models
{
    public class OveryLayMenuModel : StartMenuModel
    {

        #region Protected Fields

        protected const string MODEL_ID_STR = "6CFC9434-D3A4-4772-934A-0F039813AE1B";

        /// <summary>
        /// The three visibility fields start as empty strings; the constructor sets them to
        /// "Hidden", the value the expander methods compare against.
        /// </summary>
        protected AbstractProperty _topscreenoptionsvisibility = new WProperty(typeof(string), string.Empty);
        protected AbstractProperty _rightsidemenuvisibility = new WProperty(typeof(string), string.Empty);
        protected AbstractProperty _bottomscreenoptionsvisibility = new WProperty(typeof(string), string.Empty);
        /// <summary>
        /// Set to 100 while a panel is open and to -1 when it is closed, so the grid stacks above
        /// or below its neighbours.
        /// </summary>
        protected AbstractProperty _gridzindex = new WProperty(typeof(int));
        

        #endregion

        #region Ctor

        public OveryLayMenuModel()
        {
            SetInitOptionsVisiblity();
            SubscribeToMessages();
        }

        #endregion

        #region Members

        public Guid ModelId
        {
            get { return new Guid(MODEL_ID_STR); }
        }

        public string TopScreenOptionsVisibility
        {
            get { return (string)_topscreenoptionsvisibility.GetValue(); }
            internal set { _topscreenoptionsvisibility.SetValue(value); }
        }

        public AbstractProperty TopScreenOptionsVisibilityProperty
        {
            get { return _topscreenoptionsvisibility; }
        }

        public string RightSidemenuVisibility
        {
            get { return (string)_rightsidemenuvisibility.GetValue(); }
            internal set { _rightsidemenuvisibility.SetValue(value); }
        }

        public AbstractProperty RightSidemenuVisibilityProperty
        {
            get { return _rightsidemenuvisibility; }
        }

        public string BottomScreenOptionsVisibility
        {
            get { return (string)_bottomscreenoptionsvisibility.GetValue(); }
            internal set { _bottomscreenoptionsvisibility.SetValue(value); }
        }

        public AbstractProperty BottomScreenOptionsVisibilityProperty
        {
            get { return _bottomscreenoptionsvisibility; }
        }

        public int MenuGridZIndex
        {
            get { return (int)_gridzindex.GetValue(); }
            internal set { _gridzindex.SetValue(value); }
        }

        public AbstractProperty MenuGridZIndexProperty
        {
            get { return _gridzindex; }
        }

        /// <summary>
        /// Can also collapse every panel at once; it leaves MenuGridZIndex unchanged.
        /// </summary>
        public void SetInitOptionsVisiblity()
        {
            TopScreenOptionsVisibility = "Hidden";
            RightSidemenuVisibility = "Hidden";
            BottomScreenOptionsVisibility = "Hidden";
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Adds the skin channel to the same queue the base class already uses for menu messages.
        /// </summary>
        private void SubscribeToMessages()
        {
            _messageQueue.SubscribeToMessageChannel(SkinMessaging.CHANNEL);
            _messageQueue.MessageReceived += new MessageReceivedHandler(OnMessageReceived);
        }

        private void OnMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
        {
            if (message.ChannelName == SkinMessaging.CHANNEL)
            {
            }
        }

        #endregion

        #region skin interface functions

        /// <summary>
        /// Only the exact string "Hidden" counts as closed, so any other value, including an empty
        /// one, makes the click close the panel. Through these three methods at most one panel is
        /// visible, so closing the open one leaves all of them hidden. Example: with the right menu
        /// open, a top click shows the top panel, hides the right menu and sets z-index 100; a
        /// second top click hides the top panel and sets -1.
        /// </summary>
        public void TopExpanderClick()
        {
            if (TopScreenOptionsVisibility == "Hidden")
            {
                TopScreenOptionsVisibility = "Visible";
                RightSidemenuVisibility = "Hidden";
                BottomScreenOptionsVisibility = "Hidden";
                MenuGridZIndex = 100;
            }
            else
            {
                TopScreenOptionsVisibility = "Hidden";
                MenuGridZIndex = -1;
            }
        }

        /// <summary>
        /// Same toggle as TopExpanderClick, applied to the right side menu.
        /// </summary>
        public void RightExpanderClick(string s)
        {
            if (RightSidemenuVisibility == "Hidden")
            {
                RightSidemenuVisibility = "Visible";
                TopScreenOptionsVisibility = "Hidden";
                BottomScreenOptionsVisibility = "Hidden";
                MenuGridZIndex = 100;
            }
            else
            {
                RightSidemenuVisibility = "Hidden";
                MenuGridZIndex = -1;
            }
        }

        /// <summary>
        /// Same toggle as TopExpanderClick, applied to the bottom panel.
        /// </summary>
        public void BottomExpanderClick()
        {
            if (BottomScreenOptionsVisibility == "Hidden")
            {
                BottomScreenOptionsVisibility = "Visible";
                TopScreenOptionsVisibility = "Hidden";
                RightSidemenuVisibility = "Hidden";
                MenuGridZIndex = 100;
            }
            else
            {
                BottomScreenOptionsVisibility = "Hidden";
                MenuGridZIndex = -1;
            }
        }

        public void HomeNav()
        {
            // Builds a fresh WorkflowNavigationBar on each call and executes the item at index 0
            // of its navigation items.
            WorkflowNavigationBar navigationBar = new WorkflowNavigationBar();
            navigationBar.NavigationItems[0].Execute();            
        }

        /// <summary>
        /// Runs the menu item labelled exactly "Settings" that SetTileImages found; does nothing if
        /// there is none.
        /// </summary>
        public void SettingsNav()
        {
            // m_settingsnav is set by the base class's SetTileImages, which runs in the
            // constructor and again on each menu reload.
            if (m_settingsnav != null)
                m_settingsnav.Execute();
        }

        #endregion
    }
}
