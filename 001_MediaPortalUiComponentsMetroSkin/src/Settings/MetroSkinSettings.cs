/*
 * Holds the user-scoped Metro background path that the settings manager loads and saves.
 */
using MediaPortal.Common.Settings;

namespace MediaPortal.UiComponents.MetroSkin.Settings
{
    
   public class MetroSkinSettings
    {
       protected string _metrobackgrounduri;

       /// <summary>
       /// Used while the user has no stored value.
       /// </summary>
       [Setting(SettingScope.User, "defaultBackground.jpg")]
       public string MetroBackgroundURI
       {
           get { return _metrobackgrounduri; }
           set { _metrobackgrounduri = value; }
       }

        
    }
}
