/*
 * A settings row holding two titled buttons, each with its own command, instead of a single title
 * and action. The base constructor gets null for title, subtitle and command, and the type is set
 * to TwoButtons so the view can lay it out.
 */
using System.Windows.Input;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    #region TwoButtonsSettingsItem

    public class TwoButtonsSettingsItem : SettingsItem
    {
        public TwoButtonsSettingsItem(string buttonOneTitle, ICommand buttonOneCommand, string buttonTwoTitle, ICommand buttonTwoCommand)
            :base (null, null, null)
        {
            this.SettingType = SettingsItemType.TwoButtons;

            this.ButtonOneTitle = buttonOneTitle;
            this.ButtonOneCommand = buttonOneCommand;

            this.ButtonTwoTitle = buttonTwoTitle;
            this.ButtonTwoCommand = buttonTwoCommand;
        }

        /// <summary>
        /// The private setters fix both titles and commands at construction.
        /// </summary>
        public string ButtonOneTitle { get; private set; }
        public ICommand ButtonOneCommand { get; private set; }

        public string ButtonTwoTitle { get; private set; }
        public ICommand ButtonTwoCommand { get; private set; }
    }

    #endregion
}
