/*
 * Exposes a bindable current-user name to the skin, set to the fixed text "Your Name" when the
 * model is created; nothing in this class changes it afterwards.
 */
using System;
using MediaPortal.Common.General;
using MediaPortal.UI.Presentation.Models;

namespace MediaPortal.UiComponents.MetroSkin.Models
{
    public class UserLoginModel : BaseMessageControlledModel
    {
        #region Protected Fields

        protected const string MODEL_ID_STR = "3B58636A-C712-41CD-928D-8C7D97894952";

        /// <summary>
        /// Read by the skin through MetroCurrentUserProperty.
        /// </summary>
        protected AbstractProperty _metrocurrentuser = new WProperty(typeof(string), string.Empty);

        #endregion

        #region Ctor

        public UserLoginModel()
        {
            Init();
        }

        #endregion

        #region Members

        public Guid ModelId
        {
            get { return new Guid(MODEL_ID_STR); }
        }

        public string MetroCurrentUser
        {
            get { return (string)_metrocurrentuser.GetValue(); }
            internal set { _metrocurrentuser.SetValue(value); }
        }

        public AbstractProperty MetroCurrentUserProperty
        {
            get { return _metrocurrentuser; }
        }

        public void Init()
        {
            MetroCurrentUser = "Your Name";
        }

        #endregion

      
    }
}
