/*
 * Lets the user choose which of four notification categories (criminal, civil, service, rent) to
 * receive, and keeps that choice in Application.Current.Properties under "SettingsNotify" as four
 * colon-separated booleans. The constructor restores the switches from that string, or seeds it
 * with all four on. Each category's Toggled handler first builds a tag expression from the current
 * state of all four switches and hands its tags, with the push handle, to the IAzureMessaging
 * dependency service. It then writes only that switch's new value into its slot of the stored
 * string.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {

        string tagExp = "";
        /// <summary>
        /// Read once when the page is built, with null turned into "", so a missing handle fails
        /// the non-empty check in SendRegistrationToAzureServer; a handle set on App later is not
        /// seen by this page.
        /// </summary>
        string m_PnsHandle = App.PNSHandle ?? "";

        /// <summary>
        /// The member order is the slot order in the stored string: Criminal 0, Civil 1, Service 2,
        /// Rent 3. Reordering members would read and write the wrong slots of saved settings.
        /// </summary>
        enum SettingsNotify
        {
            Criminal,
            Civil,
            Service,
            Rent
        }

        public SettingsPage()
        {
            InitializeComponent();

            if (Application.Current.Properties.ContainsKey("SettingsNotify"))
            {
                // Example: "True:False:True:True" splits into four entries, so Civil starts off
                // and the rest start on.
                var temp = Application.Current.Properties["SettingsNotify"].ToString().Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                chkCriminal.IsToggled = Convert.ToBoolean(temp[(int)SettingsNotify.Criminal]);
                chkCivil.IsToggled = Convert.ToBoolean(temp[(int)SettingsNotify.Civil]);
                chkService.IsToggled = Convert.ToBoolean(temp[(int)SettingsNotify.Service]);
                chkRent.IsToggled = Convert.ToBoolean(temp[(int)SettingsNotify.Rent]);
            }
            else
            {
                // Interpolating true gives "True", so the seed is "True:True:True:True", the same
                // form SaveNotificationSettings writes. The save is not awaited.
                Application.Current.Properties.Add("SettingsNotify", $"{true}:{true}:{true}:{true}");
                Application.Current.SavePropertiesAsync();
            }
        }

        private void chkRent_Toggled(object sender, ToggledEventArgs e)
        {
            // The tags are built from the switches themselves, not from the stored string, so the
            // registration sees the new state even though it is sent before the save.
            SendRegistrationToAzureServer();

            SaveNotificationSettings(SettingsNotify.Rent, chkRent.IsToggled);
        }

        private void chkService_Toggled(object sender, ToggledEventArgs e)
        {
            SendRegistrationToAzureServer();

            SaveNotificationSettings(SettingsNotify.Service, chkService.IsToggled);
        }
        
        private void chkCivil_Toggled(object sender, ToggledEventArgs e)
        {
            SendRegistrationToAzureServer();

            SaveNotificationSettings(SettingsNotify.Civil, chkCivil.IsToggled);
        }        

        private void chkAll_Toggled(object sender, ToggledEventArgs e)
        {
        }

        private async void SendRegistrationToAzureServer()
        {
            string[] subsTags;
            string tagExp = GetTagExpression();

            // When every category is on, or every category is off, the expression is TAG_GENERAL
            // alone, and it is registered like any other choice so it replaces the one before.
            // The hub takes the tags of the expression each on its own.
            subsTags = tagExp.Split(new string[] { " && " }, StringSplitOptions.RemoveEmptyEntries);

            // Registration is sent only when the app holds a push handle (saved by the Android
            // head when it registers with the hub).
            if (m_PnsHandle != "")
            {
                // The method is async void, so the Toggled handlers go on to save the setting
                // without waiting for this registration to finish.
                await Task.Run(async () =>
                {
                    DependencyService.Get<Services.IAzureMessaging>().SendRegistrationToServer(m_PnsHandle, subsTags);
                });
            }
        }

        private string GetTagExpression()
        {
            // Covers the all-on and all-off cases; the else branch below resets it before
            // building.
            string tagStr = AppConstants.TAG_GENERAL;

            // chkAll is set on here and in the all-off case below; nothing in this method sets it
            // off.
            if (chkCivil.IsToggled && chkCriminal.IsToggled && chkService.IsToggled && chkRent.IsToggled)
            {
                chkAll.IsToggled = true;
                return AppConstants.TAG_GENERAL; 
            }

            if (!chkCivil.IsToggled && !chkCriminal.IsToggled && !chkService.IsToggled && !chkRent.IsToggled)
            {
                chkAll.IsToggled = true;
                return AppConstants.TAG_GENERAL;
            }
            else 
            {                

                // Only the categories that are on, joined with " && ". Example: civil and rent on
                // gives TAG_CIVIL && TAG_RENT.
                tagStr = "";
                if (chkCivil.IsToggled)
                {
                    tagStr = AppConstants.TAG_CIVIL;
                }

                if (chkCriminal.IsToggled)
                {
                    if (tagStr == "")
                    {
                        tagStr = AppConstants.TAG_CRIMINAL;
                    }
                    else
                    {
                        tagStr += " && " + AppConstants.TAG_CRIMINAL;
                    }
                }

                if (chkService.IsToggled)
                {
                    if (tagStr == "")
                    {
                        tagStr = AppConstants.TAG_SERVICE;
                    }
                    else
                    {
                        tagStr += " && " + AppConstants.TAG_SERVICE;
                    }
                }

                if (chkRent.IsToggled)
                {
                    if (tagStr == "")
                    {
                        tagStr = AppConstants.TAG_RENT;
                    }
                    else
                    {
                        tagStr += " && " + AppConstants.TAG_RENT;
                    }
                }
            }

            return tagStr;
        }

        /// <summary>
        /// Turns on all four category switches.
        /// </summary>
        private void SelectAllTags()
        {
            chkCriminal.IsToggled = true;
            chkCivil.IsToggled = true;
            chkService.IsToggled = true;
            chkRent.IsToggled = true;
        }

        /// <summary>
        /// Turns off all four category switches.
        /// </summary>
        private void DeselectAllTags()
        {
            chkCriminal.IsToggled = false;
            chkCivil.IsToggled = false;
            chkService.IsToggled = false;
            chkRent.IsToggled = false;
        }

        private void chkCriminal_Toggled(object sender, ToggledEventArgs e)
        {
            SendRegistrationToAzureServer();

            SaveNotificationSettings(SettingsNotify.Criminal, chkCriminal.IsToggled);
        }

        void SaveNotificationSettings(SettingsNotify notifyName, bool status)
        {
            // The constructor always creates this key, so after the page is built this branch is
            // taken and the slot is updated.
            if (Application.Current.Properties.ContainsKey("SettingsNotify"))
            {
                var temp = Application.Current.Properties["SettingsNotify"].ToString().Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                // bool.ToString gives "True" or "False", which the constructor's Convert.ToBoolean
                // reads back.
                temp[(int)notifyName] = status.ToString();

                var updatedSettings = String.Join(":", temp);

                Application.Current.Properties["SettingsNotify"] = updatedSettings;

                Application.Current.SavePropertiesAsync();
            }
        }
    }
}
