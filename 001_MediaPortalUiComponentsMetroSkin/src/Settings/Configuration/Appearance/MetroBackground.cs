/*
 * Configuration entry that edits MetroSkinSettings.MetroBackgroundURI as a string value; saving
 * also broadcasts MetroBackgroundChanged so that BackgroundModel rereads the setting.
 */
using MediaPortal.Common.Configuration.ConfigurationClasses;
using MediaPortal.Common.Configuration;
using MediaPortal.UiComponents.MetroSkin.Settings;

namespace MediaPortal.UiComponents.MetroSkin.Settings.Configuration.Appearance
{
    public class MetroBackground : Entry
    {
        public override void Load()
        {
            _value = SettingsManager.Load<MetroSkinSettings>().MetroBackgroundURI;
        }

        public override void Save()
        {
            // Loads the current settings first so that only the background field changes; the
            // message is sent after the save so that receivers read the new value.
            MetroSkinSettings metroSkinSettings = SettingsManager.Load<MetroSkinSettings>();
            metroSkinSettings.MetroBackgroundURI = _value;
            SettingsManager.Save(metroSkinSettings);
            SkinMessaging.SendSkinMessage(SkinMessaging.MessageType.MetroBackgroundChanged);
        }

        public override int DisplayLength
        {
            get { return 10; }
        }
    }
}
