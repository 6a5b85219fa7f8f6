/*
 * Adds a tile image label to each item of the inherited main menu and remembers the Settings item.
 * Tile images are assigned once in the constructor and again whenever the menu items are reloaded,
 * but only while the system state is Running. The message queue's thread priority is lowered to
 * below normal.
 */
using System;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.Common;
using MediaPortal.UI.SkinEngine.SkinManagement;
using MediaPortal.Common.Messaging;
using System.Threading;
using MediaPortal.Common.Runtime;
using MediaPortal.UiComponents.SkinBase.Models;
using MediaPortal.UI.Presentation.Screens;
using MediaPortal.UI.Presentation.DataObjects;
using MediaPortal.Common.General;

namespace MediaPortal.UiComponents.MetroSkin.Models
{
    public class StartMenuModel : MenuModel
    {
        protected const string MODEL_ID_STR = "09763B7C-AC7D-48F3-A000-7B3628AEAF71";
        protected object _syncObj = new object();
        /// <summary>
        /// The last menu item whose Name label is exactly "Settings"; it stays null until
        /// SetTileImages finds one.
        /// </summary>
        public ListItem m_settingsnav;

        public StartMenuModel() 
        {
            SetTileImages(); 
            SubscribeToMessages();
        }

        public Guid ModelId
        {
            get { return new Guid(MODEL_ID_STR); }
        }

        public void SubscribeToMessages()
        {
            _messageQueue.SubscribeToMessageChannel(MenuModelMessaging.CHANNEL);
            _messageQueue.MessageReceived += new MessageReceivedHandler(OnMessageReceived);
            _messageQueue.ThreadPriority = ThreadPriority.BelowNormal;
        }

        public void OnMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
        {
            // Messages that arrive in any state other than Running are dropped, not deferred.
            bool isRunning = SystemActive();
            if (!isRunning)
                return;

            if (message.ChannelName == MenuModelMessaging.CHANNEL)
            {
                if ((MenuModelMessaging.MessageType)message.MessageType == MenuModelMessaging.MessageType.MenuItemsReloaded)
                    SetTileImages();
            }
        }

        protected bool SystemActive()
        {
            ISystemStateService systemState = ServiceRegistration.Get<ISystemStateService>();
            return (systemState.CurrentState == SystemState.Running);
        }

        /// <summary>
        /// For each item the skin resources are searched for images\&lt;Name&gt;.jpg. If the file
        /// is found, TileImgUri gets just the file name; otherwise it gets defaultTileImg.jpg.
        /// Example: an item named Videos with images\Videos.jpg present gets Videos.jpg, and
        /// without that file it gets defaultTileImg.jpg.
        /// </summary>
        public void SetTileImages()
        {
            String name;

            foreach (ListItem listitem in MenuItems)
            {
                name = listitem.Label("Name", "").ToString();

                string imagename = name + ".jpg";
                string defaultImg = "defaultTileImg.jpg";

                string path = SkinContext.SkinResources.GetResourceFilePath(string.Format("{0}\\{1}", "images", imagename)); 
                if (!string.IsNullOrEmpty(path))
                {
                    listitem.SetLabel("TileImgUri", imagename);
                }
                else
                {
                    listitem.SetLabel("TileImgUri", defaultImg);
                }

                // A later Settings item overwrites an earlier one, and the field keeps its old
                // value if no item matches.
                if (name == "Settings") m_settingsnav = listitem;

            }
        }
    }
}
