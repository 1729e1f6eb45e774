/*
 * Gives the launcher typed, read-only access to its localized text, such as login and registration
 * prompts, progress messages, error texts and size and time unit labels. Every property asks one
 * shared ResourceManager for the string stored under a key equal to the property's own name. The
 * manager is created on first use from the resources embedded in this assembly. A single static
 * culture, null unless set, is passed to every lookup, so setting Culture changes the language
 * returned by all properties afterwards.
 */
namespace Launcher {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        /// <summary>
        /// Stays null until the ResourceManager getter first runs, then holds one manager for all
        /// lookups in the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default. When null is passed to GetString, the current thread's CurrentUICulture
        /// picks the resource set, so the text follows the UI language of whichever thread reads a
        /// property.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// No instance carries state, since every member is static.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built lazily on first access. Two threads that both arrive here
                // before the assignment can each construct one, and the later write is the one
                // kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // "Launcher.Strings" must match the manifest name of the embedded resource. If
                    // the class or its resources are renamed or moved to another namespace without
                    // keeping this name in step, the first GetString call throws
                    // MissingManifestResourceException instead of returning text.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Launcher.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                // Later calls return the cached manager, so its resource-set caching is shared by
                // every property below.
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Shared by the whole application because it is static: a value set from any part of the
        /// launcher applies to all later lookups on every thread.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting null goes back to following each thread's CurrentUICulture. A specific
            // culture that has no satellite resources falls back through its parents to the
            // neutral resources.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property re-reads on every access rather than caching, so a value read after
        /// Culture changes comes from the new culture.
        /// </summary>
        internal static string Authorization {
            get {
                // Returns null if the key exists in no resource set along the fallback chain, so a
                // renamed or removed entry surfaces as a null string and not as an exception.
                return ResourceManager.GetString("Authorization", resourceCulture);
            }
        }
        
        internal static string AuthorizationEllipsis {
            get {
                return ResourceManager.GetString("AuthorizationEllipsis", resourceCulture);
            }
        }
        
        internal static string AuthorizationInvalidLoginOrPassword {
            get {
                return ResourceManager.GetString("AuthorizationInvalidLoginOrPassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other Unit entries below, this supplies a localized label only. Any formatting
        /// or arithmetic with sizes happens in the code that reads it.
        /// </summary>
        internal static string ByteUnit {
            get {
                return ResourceManager.GetString("ByteUnit", resourceCulture);
            }
        }
        
        internal static string CheckingGameFilesEllipsis {
            get {
                return ResourceManager.GetString("CheckingGameFilesEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Progress entries sit next to matching Ellipsis entries under separate keys, so each
        /// form must be translated on its own in every culture's resources.
        /// </summary>
        internal static string CheckingGameFilesProgress {
            get {
                return ResourceManager.GetString("CheckingGameFilesProgress", resourceCulture);
            }
        }
        
        internal static string DownloadingGameFilesEllipsis {
            get {
                return ResourceManager.GetString("DownloadingGameFilesEllipsis", resourceCulture);
            }
        }
        
        internal static string DownloadingGameFilesProgress {
            get {
                return ResourceManager.GetString("DownloadingGameFilesProgress", resourceCulture);
            }
        }
        
        internal static string FailedToStartTheGame {
            get {
                return ResourceManager.GetString("FailedToStartTheGame", resourceCulture);
            }
        }
        
        internal static string GameServerNotSelected {
            get {
                return ResourceManager.GetString("GameServerNotSelected", resourceCulture);
            }
        }
        
        internal static string GettingInformationAboutVersionAndServers {
            get {
                return ResourceManager.GetString("GettingInformationAboutVersionAndServers", resourceCulture);
            }
        }
        
        internal static string GettingInformationAboutVersionAndServersEllipsis {
            get {
                return ResourceManager.GetString("GettingInformationAboutVersionAndServersEllipsis", resourceCulture);
            }
        }
        
        internal static string GettingInformationToLaunchTheGame {
            get {
                return ResourceManager.GetString("GettingInformationToLaunchTheGame", resourceCulture);
            }
        }
        
        internal static string GettingInformationToLaunchTheGameEllipsis {
            get {
                return ResourceManager.GetString("GettingInformationToLaunchTheGameEllipsis", resourceCulture);
            }
        }
        
        internal static string GettingListOfGameFiles {
            get {
                return ResourceManager.GetString("GettingListOfGameFiles", resourceCulture);
            }
        }
        
        internal static string GettingListOfGameFilesEllipsis {
            get {
                return ResourceManager.GetString("GettingListOfGameFilesEllipsis", resourceCulture);
            }
        }
        
        internal static string GigabyteUnit {
            get {
                return ResourceManager.GetString("GigabyteUnit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Colon-suffixed entries are stored as distinct keys, separate from any same-named entry
        /// without the colon, so adding a language means supplying both.
        /// </summary>
        internal static string InterfaceColon {
            get {
                return ResourceManager.GetString("InterfaceColon", resourceCulture);
            }
        }
        
        internal static string KilobyteUnit {
            get {
                return ResourceManager.GetString("KilobyteUnit", resourceCulture);
            }
        }
        
        internal static string LanguageColon {
            get {
                return ResourceManager.GetString("LanguageColon", resourceCulture);
            }
        }
        
        internal static string LauncherServerReturnedIncorrectData {
            get {
                return ResourceManager.GetString("LauncherServerReturnedIncorrectData", resourceCulture);
            }
        }
        
        internal static string LauncherVersionOutdated {
            get {
                return ResourceManager.GetString("LauncherVersionOutdated", resourceCulture);
            }
        }
        
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        internal static string LoginColon {
            get {
                return ResourceManager.GetString("LoginColon", resourceCulture);
            }
        }
        
        internal static string MegabyteUnit {
            get {
                return ResourceManager.GetString("MegabyteUnit", resourceCulture);
            }
        }
        
        internal static string PasswordColon {
            get {
                return ResourceManager.GetString("PasswordColon", resourceCulture);
            }
        }
        
        internal static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        internal static string Register {
            get {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }
        
        internal static string Registration {
            get {
                return ResourceManager.GetString("Registration", resourceCulture);
            }
        }
        
        internal static string RegistrationEllipsis {
            get {
                return ResourceManager.GetString("RegistrationEllipsis", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is the literal "RegistrationLimit", and property and key must change together.
        /// Renaming only the property keeps compiling but returns null at run time.
        /// </summary>
        internal static string RegistrationLimit {
            get {
                return ResourceManager.GetString("RegistrationLimit", resourceCulture);
            }
        }
        
        internal static string RegistrationLoginIsBusy {
            get {
                return ResourceManager.GetString("RegistrationLoginIsBusy", resourceCulture);
            }
        }
        
        internal static string RegistrationSuccessful {
            get {
                return ResourceManager.GetString("RegistrationSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read through the same resourceCulture as every other entry, so a unit label always
        /// matches the language of the surrounding messages.
        /// </summary>
        internal static string SecondUnit {
            get {
                return ResourceManager.GetString("SecondUnit", resourceCulture);
            }
        }
        
        internal static string ServerColon {
            get {
                return ResourceManager.GetString("ServerColon", resourceCulture);
            }
        }
        
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        internal static string StartingTheGame {
            get {
                return ResourceManager.GetString("StartingTheGame", resourceCulture);
            }
        }
        
        internal static string StartingTheGameEllipsis {
            get {
                return ResourceManager.GetString("StartingTheGameEllipsis", resourceCulture);
            }
        }
        
        internal static string TheGameIsRunning {
            get {
                return ResourceManager.GetString("TheGameIsRunning", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looked up the same way as the specific messages. If this key is missing, the call yields
        /// null like any other absent entry.
        /// </summary>
        internal static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
    }
}
