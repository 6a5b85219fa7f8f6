/*
 * Keeps the skin's background image path as a bindable property and offers a list of solid-color
 * images to choose from. The constructor first scans the SolidColors folder next to the plug-in
 * assembly into BackGroundColors. It then loads the stored background from MetroSkinSettings and
 * subscribes to the skin channel, so that a MetroBackgroundChanged message rereads the stored
 * value. Picking a tile or a browsed file only changes the property; the value is persisted
 * through the MetroBackground settings entry, which sends that message after saving.
 */
using System;
using MediaPortal.Common.General;
using MediaPortal.Common.Messaging;
using MediaPortal.Common.Settings;
using MediaPortal.Common.Localization;
using MediaPortal.Common;
using MediaPortal.UI.Presentation.Models;
using MediaPortal.UI.Presentation.DataObjects;
using Microsoft.Win32;


using System.Windows;
using System.IO;
using MediaPortal.UI.Presentation.Screens;


namespace MediaPortal.UiComponents.MetroSkin.Models
{
    public class BackgroundModel : BaseMessageControlledModel
    {
        #region Protected Fields

        protected const string MODEL_ID_STR = "3BF78CB4-A580-4181-9F03-C10C2E1456FD";
        /// <summary>
        /// Appended to the plug-in's own folder, which has no trailing separator, hence the leading
        /// backslash.
        /// </summary>
        protected const string solidcolorrelativepath = @"\Skin\MetroSkin\images\SolidColors";
        /// <summary>
        /// Bound by the skin through CurrentBackGroundURIProperty; it holds either a full file path
        /// or whatever MetroBackgroundURI contains, such as the default defaultBackground.jpg.
        /// </summary>
        protected AbstractProperty _currentbackgrounduri = new WProperty(typeof(string), string.Empty);

        private ItemsList _backgroundcolors;
        private string _backgroundcolorspath;

        #endregion

        #region Ctor

        public BackgroundModel()
        {
            Init();
            ReadSettings();
            SubscribeToMessages();
        }

        #endregion
        
        #region Members

        public Guid ModelId
        {
            get { return new Guid(MODEL_ID_STR); }
        }

        public ItemsList BackGroundColors
        {
            get { return _backgroundcolors; }
        }

        public string CurrentBackGroundURI
        {
            get { return (string)_currentbackgrounduri.GetValue(); }
            internal set { _currentbackgrounduri.SetValue(value); }
        }

        public AbstractProperty CurrentBackGroundURIProperty
        {
            get { return _currentbackgrounduri; }
        }

        #endregion

        #region Protected Members

        protected void Init()
        {
            // Example: an assembly in X:\Plugins\MetroSkin gives
            // X:\Plugins\MetroSkin\Skin\MetroSkin\images\SolidColors.
            _backgroundcolorspath = Path.GetDirectoryName(typeof(BackgroundModel).Assembly.Location) + solidcolorrelativepath;
            GetAvaiableColors(_backgroundcolorspath);
        }

        protected void ReadSettings()
        {
            ISettingsManager settingsManager = ServiceRegistration.Get<ISettingsManager>();
            Settings.MetroSkinSettings metroSkinSettings = settingsManager.Load<Settings.MetroSkinSettings>();

            CurrentBackGroundURI = metroSkinSettings.MetroBackgroundURI;
        }

        private void SubscribeToMessages()
        {
            _messageQueue.SubscribeToMessageChannel(SkinMessaging.CHANNEL);
            _messageQueue.MessageReceived += OnMessageReceived;
        }

        /// <summary>
        /// Any other message type on the skin channel is ignored.
        /// </summary>
        private void OnMessageReceived(AsynchronousMessageQueue queue, SystemMessage message)
        {
            if (message.ChannelName == SkinMessaging.CHANNEL)
            {
                if ((SkinMessaging.MessageType)message.MessageType == SkinMessaging.MessageType.MetroBackgroundChanged)
                    ReadSettings();
            }
        }

        #endregion

        /// <summary>
        /// Replaces BackGroundColors with a new list instead of clearing the old one, adding one
        /// item for each file in sourceDir, whatever its extension. Both the Name and TileImgUri
        /// labels hold the full file path, so the tile shows the file itself and a selection passes
        /// that path on. Directory.GetFiles throws if the folder does not exist, which here would
        /// abort the constructor.
        /// </summary>
        public void GetAvaiableColors(string sourceDir) 
        {
            _backgroundcolors = new ItemsList();
            string[] fileArray = Directory.GetFiles(sourceDir);

            foreach (string file in fileArray)
            {
                ListItem item = new ListItem("Name", file);
                item.SetLabel("TileImgUri", file);
                _backgroundcolors.Add(item);
            }
        }

        public void BackgroundItemSelected(ListItem item)
        {
            // Reads the Name label, which GetAvaiableColors filled with the full path of the color
            // image.
            CurrentBackGroundURI = item.Label("Name", "").ToString();
        }


        public void BrowseWindowsBackGrounds()
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.DefaultExt = ".jpg";
            openFileDialog1.Filter = "Pictures (.jpg)|*.jpg";

            // ShowDialog returns a nullable bool, so comparing with true treats both a cancel and
            // a null result as no choice.
            if (openFileDialog1.ShowDialog() == true)
            {
                CurrentBackGroundURI = openFileDialog1.FileName;
            }
            // The topmost dialog is closed whether or not a file was picked.
            IScreenManager screenManager = ServiceRegistration.Get<IScreenManager>();
            screenManager.CloseTopmostDialog();
        }
    }
}
