/*
 * Backs the activation form. Setters validate serial, e-mail, confirmation and activation key as
 * they change, record failures in a per-property error list read through IDataErrorInfo, set label
 * text and visibility, and re-query both commands. The constructor gets the system number from the
 * native wrapper, then checks for an existing license and locks the serial field if one is found.
 * Online activation requests a key over HTTP unless one was typed, checks it natively and writes
 * the license entry. Offline activation shows the key panel and saves an HTML file that redirects
 * to the same request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using MoviconActivationTool.BusinessLogic;
using MoviconActivationTool.Common;
using MoviconActivationTool.Enums;
using MoviconActivationTool.Extensions;
using MoviconActivationTool.Helper;
using MoviconActivationTool.Properties;
using MoviconActivationTool.Security;
using MoviconActivationTool.ViewModel.SerialKeyFragmentation;

namespace MoviconActivationTool.ViewModel
{
    public class VPActivationControlViewModelBase : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Maps a property name to its error messages, newest first. A name stays in the map only
        /// while its list is non-empty, which is how the indexer reports "no error" as null.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        /// <summary>
        /// This suffix is passed to the native system-number call and searched for in SystemNumber
        /// by the serial setter.
        /// </summary>
        private const string SysNumberSuffix = "SW";
        public const string LogoFileName = "Splash_11_Activation_Tool.bmp";
        private const string ProductName = "Movicon Editor";
        /// <summary>
        /// Placeholders: 0 is the e-mail, 1 the generated serial, 2 the system number, 3 the
        /// product name, and 4 the language flag ("0" for a de-DE UI culture, "1" otherwise). Every
        /// value is URL-escaped before formatting.
        /// </summary>
        private const string ActivationUrlFormat = "https://activation.example/sernr.php?STEP=5&E_EMAIL={0}&E_SERNR={1}&E_SYSNR={2}&E_NAME={3}&E_ENGLISH={4}&Umleitung=1";

        #region Resource accessors

        /// <summary>
        /// Each accessor reads the resource at call time, so the text follows whatever UI culture
        /// is current when the binding asks.
        /// </summary>
        public string LabelStringLicenseKey => ResManager.GetString("LabelStringLicenseKey");
        public string LabelStringName => ResManager.GetString("LabelStringName");
        public string LabelStringEmail => ResManager.GetString("LabelStringEmail");
        public string LabelStringActivationKey => ResManager.GetString("LabelStringActivationKey");

        public string ButtonTextActivate => ResManager.GetString("ButtonTextActivate");
        public string ButtonTextActivateOffline => ResManager.GetString("ButtonTextActivateOffline");

        public string ErrorStringName => ResManager.GetString("NameTooShort");

        public string ErrorStringActivationFileCreation => ResManager.GetString("ActivationFileCreationError");

        public string ErrorStringInvalidEnteredActivationKey => ResManager.GetString("InvalidEnteredActivation");

        public string ErrorStringSerialNumber => ResManager.GetString("InvalidSerialNumber");

        public string ErrorStringRegistryServerError => ResManager.GetString("RegistryServerError");

        public string ErrorStringActivation => ResManager.GetString("ActivationError");

        public string ErrorStringSerialNumberAndSystemNumber => ResManager.GetString("InvalidSerialAndSystemNumber");

        public string ErrorStringConnectionError => ResManager.GetString("ConnectionError");

        public string ErrorStringEmail => ResManager.GetString("InvalidEmail");

        public string ErrorStringEmailValidation => ResManager.GetString("EmailsDoesNotMatch");

        public string ErrorStringActivationKey => ResManager.GetString("InvalidActivationKey");

        public string ErrorStringInputError => ResManager.GetString("InputError");

        public string ErrorStringLicenseKey => ResManager.GetString("LicenseKeyInvalid");

        public string ErrorStringUnknownActivationError => ResManager.GetString("UnknownActivationError");

        public string InfoStringProductActivation => ResManager.GetString("ProductActivation");

        public string InfoStringOfflineActivation => ResManager.GetString("OfflineActivation");

        public string InfoStringOfflineActivation2 => ResManager.GetString("OfflineActivationInfo2");

        public string InfoStringOfflineActivation1 => ResManager.GetString("OfflineActivationInfo1");

        public string InformationStringSuccess => ResManager.GetString("InformationStringSuccess");

        public string InformationStringSuccessfulActivated => ResManager.GetString("InformationStringSuccessfulActivated");

        #endregion

        #region Public members

        /// <summary>
        /// Per-property error for IDataErrorInfo: all recorded messages joined by newlines, or null
        /// when the property has none.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                if (_errors.ContainsKey(propertyName))
                {
                    return (string.Join(Environment.NewLine, _errors[propertyName]));
                }
                return (null);
            }
        }

        /// <summary>
        /// A whole-object error is never reported; only per-property messages are used.
        /// </summary>
        public string Error
        {
            get
            {
                return (null);
            }
        }

        #endregion

        #region Control properties

        private bool _isSerialNumberEnabled;

        /// <summary>
        /// False makes CanActivate fail, blocking both commands. It is set false after an existing
        /// license is found or after a successful activation.
        /// </summary>
        public bool IsSerialNumberEnabled
        {
            get
            {
                return _isSerialNumberEnabled;
            }
            set
            {
                _isSerialNumberEnabled = value;
                RaisePropertyChanged(nameof(IsSerialNumberEnabled));
            }
        }

        private string _serialNumberValidationError;

        /// <summary>
        /// Text under the serial field. The serial setter puts either the format message or the
        /// serial/system-number message here.
        /// </summary>
        public string SerialNumberValidationError
        {
            get { return _serialNumberValidationError; }
            set
            {
                _serialNumberValidationError = value;
                RaisePropertyChanged(nameof(SerialNumberValidationError));
            }
        }

        private Visibility _labelSerialNumberValidationErrorVisibility;

        public Visibility LabelSerialNumberValidationErrorVisibility
        {
            get { return _labelSerialNumberValidationErrorVisibility; }
            set
            {
                _labelSerialNumberValidationErrorVisibility = value;
                RaisePropertyChanged(nameof(LabelSerialNumberValidationErrorVisibility));
            }
        }

        private string _emailValidationError;

        public string EmailValidationError
        {
            get { return _emailValidationError; }
            set
            {
                _emailValidationError = value;
                RaisePropertyChanged(nameof(EmailValidationError));
            }
        }

        private Visibility _labelEmailValidationErrorVisibility;

        public Visibility LabelEmailValidationErrorVisibility
        {
            get { return _labelEmailValidationErrorVisibility; }
            set
            {
                _labelEmailValidationErrorVisibility = value;
                RaisePropertyChanged(nameof(LabelEmailValidationErrorVisibility));
            }
        }

        private string _email2ValidationError;

        public string Email2ValidationError
        {
            get { return _email2ValidationError; }
            set
            {
                _email2ValidationError = value;
                RaisePropertyChanged(nameof(Email2ValidationError));
            }
        }

        private Visibility _labelEmail2ValidationErrorVisibility;

        public Visibility LabelEmail2ValidationErrorVisibility
        {
            get { return _labelEmail2ValidationErrorVisibility; }
            set
            {
                _labelEmail2ValidationErrorVisibility = value;
                RaisePropertyChanged(nameof(LabelEmail2ValidationErrorVisibility));
            }
        }


        private RelayCommand _createActivationOfflineCommand;

        /// <summary>
        /// Created on first access, so setters that call RaiseCanExecuteChanged work whichever runs
        /// first. Offline activation is allowed only while CanActivate holds and the key panel is
        /// not visible.
        /// </summary>
        public RelayCommand CreateActivationOfflineCommand => _createActivationOfflineCommand ?? (_createActivationOfflineCommand = new RelayCommand(CreateActivationOffline, CanActivateOffline));

        private RelayCommand _createActivationCommand;

        /// <summary>
        /// Created lazily the same way; CanActivate alone decides whether online activation can
        /// run.
        /// </summary>
        public RelayCommand CreateActivationCommand => _createActivationCommand ?? (_createActivationCommand = new RelayCommand(CreateActivation, CanActivate));

        private string _activationKey;

        /// <summary>
        /// Length is the only check: fewer than 5 characters records an error, matching the
        /// shortest key GetActivationKey accepts.
        /// </summary>
        public string ActivationKey
        {
            get { return _activationKey; }
            set
            {
                // Null is the reset used after a failed online request. It clears the error and
                // label and re-queries both commands, but raises no change for the key itself.
                if (value == null)
                {
                    _activationKey = null;
                    RemoveError(nameof(ActivationKey), ErrorStringActivationKey);
                    ActivationKeyValidationError = string.Empty;
                    LabelActivationKeyValidationErrorVisibility = Visibility.Collapsed;
                    CreateActivationCommand.RaiseCanExecuteChanged();
                    CreateActivationOfflineCommand.RaiseCanExecuteChanged();
                    return;
                }
                // An unchanged value returns early, skipping validation and notifications.
                if (value == _activationKey)
                {
                    return;
                }
                _activationKey = value;
                if (_activationKey.Length < 5)
                {
                    AddError(nameof(ActivationKey), ErrorStringActivationKey);
                    ActivationKeyValidationError = ErrorStringActivationKey;
                    LabelActivationKeyValidationErrorVisibility = Visibility.Visible;
                }
                else
                {
                    RemoveError(nameof(ActivationKey), ErrorStringActivationKey);
                    ActivationKeyValidationError = string.Empty;
                    LabelActivationKeyValidationErrorVisibility = Visibility.Collapsed;
                }
                RaisePropertyChanged(nameof(ActivationKey));
                CreateActivationCommand.RaiseCanExecuteChanged();
                CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            }
        }

        private string _email;

        /// <summary>
        /// Each change re-validates both the address format and the match with EmailValidation,
        /// because either field may be typed first.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                if (value == _email)
                {
                    return;
                }
                _email = value;
                if (!VPActivationHelper.IsValidEmail(_email))
                {
                    AddError(nameof(Email), ErrorStringEmail);
                    EmailValidationError = ErrorStringEmail;
                    LabelEmailValidationErrorVisibility = Visibility.Visible;
                }
                else
                {
                    RemoveError(nameof(Email), ErrorStringEmail);
                    EmailValidationError = string.Empty;
                    LabelEmailValidationErrorVisibility = Visibility.Collapsed;
                }
                if (EmailValidation == null || !EmailValidation.Equals(Email, StringComparison.CurrentCultureIgnoreCase))
                {
                    AddError(nameof(EmailValidation), ErrorStringEmailValidation);
                    Email2ValidationError = ErrorStringEmailValidation;
                    LabelEmail2ValidationErrorVisibility = Visibility.Visible;
                }
                else if (Email2ValidationError != ErrorStringEmail)
                {
                    RemoveError(nameof(EmailValidation), ErrorStringEmailValidation);
                    Email2ValidationError = string.Empty;
                    LabelEmail2ValidationErrorVisibility = Visibility.Collapsed;
                }
                RaisePropertyChanged(nameof(Email));
                CreateActivationCommand.RaiseCanExecuteChanged();
                CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            }
        }
        
        private string _emailValidation;

        public string EmailValidation
        {
            get { return _emailValidation; }
            set
            {
                if (value == _emailValidation)
                {
                    return;
                }

                _emailValidation = value;
                // The static string.Equals treats two nulls as equal and null against text as
                // unequal, so no null check is needed here.
                if (!string.Equals(_email, _emailValidation, StringComparison.CurrentCultureIgnoreCase))
                {
                    AddError(nameof(EmailValidation), ErrorStringEmailValidation);
                    Email2ValidationError = ErrorStringEmailValidation;
                    LabelEmail2ValidationErrorVisibility = Visibility.Visible;
                }
                else
                {
                    RemoveError(nameof(EmailValidation), ErrorStringEmailValidation);
                    Email2ValidationError = string.Empty;
                    LabelEmail2ValidationErrorVisibility = Visibility.Collapsed;
                }
                RaisePropertyChanged(nameof(EmailValidation));
                CreateActivationCommand.RaiseCanExecuteChanged();
                CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            }
        }

        private string _serialNumber;

        /// <summary>
        /// Serials of 38 or 18 characters go through the fragmentation step. Any other length is
        /// kept as typed and fails IsValidSerial.
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (value == _serialNumber)
                {
                    return;
                }

                _serialNumber = value;

                // Both the raw input and the expanded form are limited to 38 or 18 characters, the
                // same lengths IsValidSerial accepts.
                if ((!string.IsNullOrWhiteSpace(value) && value.Length == 38) || value.Length == 18)
                {
                    // The generator chosen in GenerateAndSetFullSerialNumber writes
                    // GeneratedSerialNumber, which validation and the activation request use.
                    // SerialNumber keeps the text as typed.
                    GenerateAndSetFullSerialNumber(value);
                }
                else
                {
                    // Other lengths are copied unchanged so that IsValidSerial reports them.
                    GeneratedSerialNumber = value;
                }

                // Validation runs on the generated form, not on the typed text.
                if (!VPActivationHelper.IsValidSerial(GeneratedSerialNumber))
                {
                    AddError(nameof(SerialNumber), ErrorStringSerialNumber);
                    SerialNumberValidationError = ErrorStringSerialNumber;
                    LabelSerialNumberValidationErrorVisibility = Visibility.Visible;
                }
                else
                {
                    RemoveError(nameof(SerialNumber), ErrorStringSerialNumber);
                    SerialNumberValidationError = string.Empty;
                    LabelSerialNumberValidationErrorVisibility = Visibility.Collapsed;
                }

                // A system number counts as usable only when "SW" occurs after its first
                // character. IndexOf returns -1 when the suffix is absent and 0 when it leads, and
                // both cases record the combined error.
                if (SystemNumber != null)
                {
                    if (SystemNumber.IndexOf(SysNumberSuffix, StringComparison.Ordinal) > 0)
                    {
                        RemoveError(nameof(SerialNumber), ErrorStringSerialNumberAndSystemNumber);

                        // The format message takes precedence: the label is cleared only if the
                        // format check above did not just set it.
                        if (SerialNumberValidationError != ErrorStringSerialNumber)
                        {
                            SerialNumberValidationError = string.Empty;
                            LabelSerialNumberValidationErrorVisibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // This message overwrites the format message in the label, although both
                        // stay in the error list.
                        AddError(nameof(SerialNumber), ErrorStringSerialNumberAndSystemNumber);
                        SerialNumberValidationError = ErrorStringSerialNumberAndSystemNumber;
                        LabelSerialNumberValidationErrorVisibility = Visibility.Visible;
                    }
                }

                RaisePropertyChanged(nameof(SerialNumber));
                CreateActivationCommand.RaiseCanExecuteChanged();
                CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The serial actually sent for activation: the expanded or prefixed key for 18- or
        /// 38-character input, otherwise the typed text. As a plain auto-property, setting it
        /// raises no change notification.
        /// </summary>
        public string GeneratedSerialNumber { get; set; }

        private string _systemNumber;

        /// <summary>
        /// Set from CalculateSystemNumber in the constructor. Changing it does not re-run the
        /// serial check, which reads it only when SerialNumber changes.
        /// </summary>
        public string SystemNumber
        {
            get { return _systemNumber; }
            set
            {
                if (value == _systemNumber)
                {
                    return;
                }
                _systemNumber = value;
                RaisePropertyChanged(nameof(SystemNumber));
            }
        }
        #endregion

        #region New activation control view

        /// <summary>
        /// Every resource string in this class goes through this one shared manager.
        /// </summary>
        public static System.Resources.ResourceManager ResManager => Resources.ResourceManager;

        private string _activationKeyValidationError;
        public string ActivationKeyValidationError
        {
            get { return _activationKeyValidationError; }

            set
            {
                // Equal values return early so bindings are not notified needlessly.
                if (value == _activationKeyValidationError)
                {
                    return;
                }
                _activationKeyValidationError = value;
                RaisePropertyChanged(nameof(ActivationKeyValidationError));
            }
        }

        private Visibility _labelActivationKeyValidationErrorVisibility;

        public Visibility LabelActivationKeyValidationErrorVisibility
        {
            get { return _labelActivationKeyValidationErrorVisibility; }

            set
            {
                if (value == _labelActivationKeyValidationErrorVisibility)
                {
                    return;
                }

                _labelActivationKeyValidationErrorVisibility = value;
                RaisePropertyChanged(nameof(LabelActivationKeyValidationErrorVisibility));
            }
        }


        private Visibility _activationKeyPanelVisibility;

        /// <summary>
        /// Visible means the offline path was chosen and a key can be typed. CanActivateOffline
        /// reads this value, hence the command re-query.
        /// </summary>
        public Visibility ActivationKeyPanelVisibility
        {
            get { return _activationKeyPanelVisibility; }
            set
            {
                if (value == _activationKeyPanelVisibility)
                {
                    return;
                }
                _activationKeyPanelVisibility = value;
                RaisePropertyChanged(nameof(ActivationKeyPanelVisibility));
                CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Order matters: the commands exist and the panel is hidden before the system number is
        /// computed. CheckLicense runs last because it sets SerialNumber, whose setter reads
        /// SystemNumber.
        /// </summary>
        public VPActivationControlViewModelBase()
        {
            IsSerialNumberEnabled = true;
            // The field starts as Visibility.Visible, the enum's zero value, so this assignment
            // really changes it and leaves offline activation open once the inputs are valid.
            ActivationKeyPanelVisibility = Visibility.Hidden;
            CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            CreateActivationCommand.RaiseCanExecuteChanged();

            SystemNumber = CalculateSystemNumber();
            CheckLicense();
        }

        #endregion
        
        #region Private functions

        private bool CanActivateOffline()
        {
            // Once CreateActivationOffline shows the key panel, this returns false and only online
            // activation with the typed key remains.
            return CanActivate() && ActivationKeyPanelVisibility != Visibility.Visible;
        }

        private bool CanActivate()
        {
            // The && chain short-circuits: IsValidEmail(EmailValidation) is false for null, so
            // EmailValidation.Equals never runs on null. Any of these blocks activation: a remote
            // directory, an invalid or unmatched address, a bad serial length, or a locked serial
            // field. DirectoryIsRemote throws when the entry assembly has no location.
            return (!DirectoryIsRemote() && VPActivationHelper.IsValidEmail(Email) && VPActivationHelper.IsValidEmail(EmailValidation) && EmailValidation.Equals(Email, StringComparison.CurrentCultureIgnoreCase) && VPActivationHelper.IsValidSerial(GeneratedSerialNumber) && IsSerialNumberEnabled);
        }

        /// <summary>
        /// The key must split on '-' into exactly seven parts, and the next-to-last part is parsed
        /// by name, so "A-B-C-D-E-Standard-F" gives Standard. Any other shape, or a part that does
        /// not parse, gives Trial. Enum.TryParse also accepts digits, so a part such as "0001"
        /// parses to the value 1.
        /// </summary>
        public static EVPLicenseType GetLicenseType(string licenseStream)
        {
            var data = licenseStream.Split('-');
            EVPLicenseType licenseType;
            if (data.Length == 7 && Enum.TryParse(data[data.Length - 2], out licenseType))
            {
                return licenseType;
            }
            return EVPLicenseType.Trial;
        }

        /// <summary>
        /// Input that already starts with the full-key prefix (in any case) is used as is. Anything
        /// else is treated as a short serial and expanded by VPSerialKeyFragmentationOblevio.
        /// </summary>
        private void GenerateAndSetFullSerialNumber(string enteredSerialNumber)
        {
            IVPSerialKeyFragmentation serialKeyGenerator;
            if (!enteredSerialNumber.StartsWith(Constants.FullLicenseKeyPrefix, StringComparison.CurrentCultureIgnoreCase))
            {
                serialKeyGenerator = new VPSerialKeyFragmentationOblevio(enteredSerialNumber);
            }
            else
            {
                serialKeyGenerator = new VPSerialKeyFragmentationPelnolia(enteredSerialNumber);
            }
            GeneratedSerialNumber = serialKeyGenerator.GetSerialNumberForActivation();
        }

        /// <summary>
        /// The two managers are consulted in order. If the first reports a usable license, its key
        /// must be Professional or Standard, and only then is the registry entry written. The
        /// second manager is asked only when the first reports none, so a first license of another
        /// type ends the check with no license.
        /// </summary>
        private void CheckLicense()
        {
            var vpLicenseManagerSpeed7Studio = new VPLicenseManagerSpeed7Studio();
            var vpLicenseManagerMovicon = new VPLicenseManagerMovicon();
            var license = false;
            if (vpLicenseManagerSpeed7Studio.IsLicenseOk)
            {
                var licenseType = GetLicenseType(vpLicenseManagerSpeed7Studio.GetLicenseKey().ConvertToUnsecuredString());
                if ((licenseType == EVPLicenseType.Professional) || (licenseType == EVPLicenseType.Standard))
                {
                    license = true;
                    CreateMoviconRegistryEntry();
                }
            }
            else if (vpLicenseManagerMovicon.IsLicenseOk)
            {
                license = true;
            }

            if (license)
            {
                // Assigning a resource text goes through the SerialNumber setter and its
                // validation. The label is cleared below whatever that validation decided.
                SerialNumber = ResManager.GetString("InformationStringProductAlreadyActivated");
                // Locking the field makes CanActivate false, disabling both commands.
                IsSerialNumberEnabled = false;

                SerialNumberValidationError = string.Empty;
                LabelSerialNumberValidationErrorVisibility = Visibility.Collapsed;
            }
        }

        #region Create Activation Online or Offline

        /// <summary>
        /// A typed key is used as is; otherwise one is requested through GetActivationKey. Either
        /// way the key must pass the native check against GeneratedSerialNumber and the system
        /// number before the license entry is written.
        /// </summary>
        private void CreateActivation()
        {
            Mouse.SetCursor(Cursors.Wait);
            if (string.IsNullOrWhiteSpace(ActivationKey))
            {
                var activationKeyResult = GetActivationKey();
                if (!activationKeyResult.Item1)
                {
                    MessageBox.Show(activationKeyResult.Item2, ErrorStringActivation, MessageBoxButton.OK, MessageBoxImage.Error);
                    // Clearing through the null path also removes any key error that was shown.
                    ActivationKey = null;
                    return;
                }
                // The fetched key goes through the setter, so it appears in the key field and is
                // validated there.
                ActivationKey = activationKeyResult.Item2;
            }

            // The native check counts only a return of 1 as accepted.
            if (VPActivationHelper.IsValidActivationKey(GeneratedSerialNumber, _systemNumber, ActivationKey))
            {
                if (CreateMoviconRegistryEntry())
                {
                    IsSerialNumberEnabled = false;
                    // Hiding the panel would reopen offline activation through CanActivateOffline,
                    // but the locked serial field keeps both commands off.
                    ActivationKeyPanelVisibility = Visibility.Hidden;
                    MessageBox.Show(InformationStringSuccessfulActivated, InformationStringSuccess, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show(ErrorStringInvalidEnteredActivationKey, ErrorStringInputError, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            CreateActivationOfflineCommand.RaiseCanExecuteChanged();
            CreateActivationCommand.RaiseCanExecuteChanged();

            Mouse.SetCursor(Cursors.Arrow);
        }

        private bool CreateMoviconRegistryEntry()
        {
            return new VPLicenseManagerMovicon().ActivateMoviconLicense();
        }

        /// <summary>
        /// Returns (true, key) on success or (false, message to show) on failure. Example: a reply
        /// containing "Activation Key=AB12CD34" yields (true, "AB12CD").
        /// </summary>
        private Tuple<bool, string> GetActivationKey()
        {
            const string emptyString = "";
            const char htmlLineBreak = '\n';
            const string activationKeyMarker = "Activation Key=";
            const string htmlPageTagsPattern = "(<title>.*</title>)|(<font.*>)|(<html.*>)|(<a href.*>)|(<head.*>)|(<!doctype.*>)|(</body>)|(</html>)";
            const string htmlTextTagsPattern = "(<b>)|(</font>)|(<p>)|(</p>)|(</b>)";

            var language = "0";

            // Only an exact de-DE UI culture sends "0"; any other culture, de-AT included, sends
            // "1".
            if (Thread.CurrentThread.CurrentUICulture.Name != "de-DE")
            {
                language = "1";
            }

            var url = string.Format(ActivationUrlFormat, Uri.EscapeDataString(Email), Uri.EscapeDataString(GeneratedSerialNumber), Uri.EscapeDataString(SystemNumber), Uri.EscapeDataString(ProductName), language);

            Mouse.SetCursor(Cursors.Wait);
            string result;
            string errorReturn;
            // A transport failure or a missing response stream ends at the server error message at
            // the bottom. The exception text placed in errorReturn is not shown.
            if (GetUrlResponse(url, out result, out errorReturn))
            {
                // The search is ordinal and case-sensitive. The reply counts as a success page
                // only when "Activation" appears after its first character.
                var indexOfActivation = result.IndexOf("Activation", StringComparison.Ordinal);

                if (indexOfActivation > 0)
                {
                    result = result.Substring(indexOfActivation);
                }
                else
                {
                    // On a failure page, the server's message is taken from just after <body> up
                    // to the first </font>, or up to the first <p> when there is no </font>.
                    var bodyMatch = Regex.Match(result, "<body>");
                    var messageEndMatch
                        = Regex.Match(result, "</font>");

                    if (!messageEndMatch.Success)
                    {
                        messageEndMatch
                            = Regex.Match(result, "<p>");
                    }

                    if (!messageEndMatch.Success)
                    {
                        result = ErrorStringUnknownActivationError;
                    }
                    else
                    {
                        result = result.Substring(bodyMatch.Index + bodyMatch.Value.Length, messageEndMatch.Index - (bodyMatch.Index + bodyMatch.Value.Length));
                        // Opening font tags and br tags are stripped from the extracted message
                        // before it is shown.
                        result = Regex.Replace(result, "<font(.*)\">", emptyString, RegexOptions.IgnorePatternWhitespace);
                        result = Regex.Replace(result, "<*br>", emptyString);
                    }
                    return new Tuple<bool, string>(false, result);
                }

                // Markup is removed so the marker and key end up in plain text. Leading newlines
                // are trimmed next.
                result = result.Replace("<br>", emptyString);
                result = Regex.Replace(result, htmlPageTagsPattern, emptyString);
                result = Regex.Replace(result, htmlTextTagsPattern, emptyString);

                while (result.Length > 0 && result[0] == htmlLineBreak)
                {
                    result = result.Remove(0, 1);
                }

                // The key is the run of letters and digits after the marker: six of them are taken
                // when it has them, otherwise five.
                var key = Regex.Match(result, Regex.Escape(activationKeyMarker) + "([0-9A-Za-z]*)").Groups[1].Value;
                // "AB12CD34" is cut to "AB12CD" and "AB12C" is returned whole. Four or fewer
                // characters, or a missing marker, give the unknown-error message.
                if (key.Length >= 6)
                {
                    return new Tuple<bool, string>(true, key.Substring(0, 6));
                }
                else if (key.Length >= 5)
                {
                    return new Tuple<bool, string>(true, key.Substring(0, 5));
                }
                else
                {
                    return new Tuple<bool, string>(false, ErrorStringUnknownActivationError);
                }
            }

            return new Tuple<bool, string>(false, ErrorStringRegistryServerError);
        }

        /// <summary>
        /// Downloads the body at url as a string. Returns true with the text when a response stream
        /// exists. Returns false for a missing stream or any exception, whose message goes to
        /// errorReturn. Both outputs start empty.
        /// </summary>
        public static bool GetUrlResponse(string url, out string result, out string errorReturn)
        {
            result = "";
            errorReturn = "";

            try
            {
                // This clears the default proxy for the whole application domain, so this and any
                // later WebRequest calls connect directly.
                WebRequest.DefaultWebProxy = null;
                using (var webResponse = WebRequest.Create(url).GetResponse())
                {
                    var responseStream = webResponse.GetResponseStream();

                    if (responseStream != null)
                    {
                        // The body is decoded with Encoding.Default rather than the charset the
                        // server declares.
                        using (var streamReader = new StreamReader(responseStream, Encoding.Default))
                        {
                            result = streamReader.ReadToEnd();
                        }
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorReturn = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Shows the key panel, which disables this command, explains the steps, and offers to save
        /// an HTML page that sends a browser to the same activation request GetActivationKey would
        /// make. A key typed into the panel afterwards is used by CreateActivation without a new
        /// request.
        /// </summary>
        private void CreateActivationOffline()
        {
            ActivationKeyPanelVisibility = Visibility.Visible;

            MessageBox.Show(InfoStringOfflineActivation1 + Environment.NewLine + string.Format(InfoStringOfflineActivation2, InfoStringOfflineActivation), InfoStringProductActivation, MessageBoxButton.OK, MessageBoxImage.Information);

            var language = "0";

            if (Thread.CurrentThread.CurrentUICulture.Name != "de-DE")
            {
                language = "1";
            }

            var url = string.Format(ActivationUrlFormat, Uri.EscapeDataString(Email), Uri.EscapeDataString(GeneratedSerialNumber), Uri.EscapeDataString(SystemNumber), Uri.EscapeDataString(ProductName), language);

            // A refresh delay of 0 makes the browser load the activation URL as soon as the file
            // opens.
            var content = "<head><meta http-equiv=\"refresh\" content=\"0; URL=" + url + "\"/></head>";

            var saveFileDialog = new SaveFileDialog { FileName = "Activation Movicon.html", Filter = "Html files (*.html)|*.html" };
            // ShowDialog returns bool?, hence the comparison with true; nothing is written when
            // the dialog is cancelled.
            if (saveFileDialog.ShowDialog() == true)
            {
                using (var sw = new StreamWriter(saveFileDialog.FileName))
                {
                    sw.WriteLine(content);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the software is run from a remote directory.
        /// </summary>
        /// <returns>Boolean - true if the directory is remote; otherwise false.</returns>
        private bool DirectoryIsRemote()
        {
            // Get the directory that contains the application executable.
            var assemblyLocation = Assembly.GetEntryAssembly()?.Location;
            // Without an entry-assembly location the check cannot run, and the exception
            // propagates out of CanActivate.
            if (assemblyLocation == null)
            {
                throw new InvalidOperationException();
            }
            var applicationDirectory = new FileInfo(assemblyLocation).DirectoryName;

            // A directory counts as remote when it is not rooted or begins with a backslash, as
            // UNC paths do. A drive-letter path such as "Z:\app" counts as local.
            if (applicationDirectory != null && (Path.IsPathRooted(applicationDirectory) == false || applicationDirectory[0] == '\\'))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Duplicate messages are ignored. A new message goes to the front, so the indexer lists
        /// the latest first.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            if (!_errors.ContainsKey(propertyName))
            {
                _errors[propertyName] = new List<string>();
            }
            if (!_errors[propertyName].Contains(error))
            {
                _errors[propertyName].Insert(0, error);
            }
        }

        /// <summary>
        /// Removing the last message deletes the key, so the indexer returns null and the bound
        /// control loses its error state.
        /// </summary>
        public void RemoveError(string propertyName, string error)
        {
            if (!_errors.ContainsKey(propertyName) || !_errors[propertyName].Contains(error))
            {
                return;
            }
            _errors[propertyName].Remove(error);
            if (_errors[propertyName].Count == 0)
            {
                _errors.Remove(propertyName);
            }
        }

        /// <summary>
        /// Asks the native wrapper to fill a 10000-character buffer with the system number, given
        /// the application directory and the "SW" suffix.
        /// </summary>
        private string CalculateSystemNumber()
        {
            // Get the directory that contains the application executable.
            var assemblyLocation = Assembly.GetEntryAssembly()?.Location;
            if (assemblyLocation == null)
            {
                throw new InvalidOperationException();
            }

            var applicationDirectory = new FileInfo(assemblyLocation).DirectoryName;
            var stringBuilder = new StringBuilder(10000);
            try
            {
                VPActivationWrapper._WS7COMPI_GetSys(applicationDirectory, SysNumberSuffix, stringBuilder);
            }
            catch (Exception ex)
            {
                // A failure is shown but not rethrown. Whatever the buffer holds, possibly
                // nothing, becomes the system number, and an empty one fails the "SW" check in the
                // serial setter.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return stringBuilder.ToString();
        }

        #endregion
    }
}
