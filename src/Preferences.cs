/*
 * Exposes per-user settings as static properties grouped into nested static classes. Almost all of
 * them read from or write to the current user's registry through RegistryHandler on every access;
 * only the private-filing choice and the two timeouts are held in memory. Boolean settings are
 * stored as DWORD 1 or 0 and read back as true only when the stored value is exactly 1. The filing
 * options mostly store only a user's departure from a default taken from ConfigFileReader,
 * deleting the registry value when the choice matches that default. The workspace view keeps its
 * column layout as two parallel comma-separated strings, which are parsed and recombined into
 * GridColumn arrays.
 */
using daldaTia.IWInterfaces;
using teldeRa;
using pelveVioEMMCommon;
using pelveVioEMMCommonObjects;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;

namespace teldeRa
{
    /// <summary>
    /// Has no instance state, so repeated reads of most properties go back to the registry and see
    /// changes written elsewhere at once.
    /// </summary>
    public static class Preferences
    {
        public static bool CallGetFolderFromIdInDisconnectMode
        {
            get
            {
                // Passes 1 as the default, so this reads true when the value is 1 or when the
                // default applies; any other stored number, such as 2, reads as false.
                return 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\", "CallGetFolderFromIdInDisconnectMode", 1);
            }
        }

        public static bool DeferStartup
        {
            get
            {
                // The default of 0 keeps this false unless a 1 is stored.
                return 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM", "DeferStartup", 0);
            }   
        }

        public static class LinkedFolders
        {
            public static string UserIDsForSynching
            {
                get
                {
                    // Goes through GlobalFunctions.CU_EMM rather than a literal key path and
                    // passes an empty string as the default.
                    return RegistryHandler.GetStringValue(GlobalFunctions.CU_EMM, "StoreUserIDs", string.Empty);
                }
                set
                {
                    RegistryHandler.SetStringValue(GlobalFunctions.CU_EMM, "StoreUserIDs", value);
                }
            }
        }

        public static class CloudEM
        {
            public static bool UserActivated
            {
                get
                {
                    // Reads true only for a stored 1; the setter below writes 1 or 0, so values it
                    // writes round-trip exactly.
                    return 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\CloudEM", "UserActivated", 0);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\CloudEM", "UserActivated", value ? 1 : 0);
                }
            }
        }

        public static class FilingOptions
        {
			public static bool ShowWarningOnLargeSelection
			{
				get
				{
					// The default of 1 means the warning is on until a 0 is written.
					return 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Preferences", "ShowWarningOnLargeSelection", (int)1);
				}
				set
				{
					RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Preferences", "ShowWarningOnLargeSelection", value ? 1 : 0);
				}
			}

			public static int ForceFileOnSend
            {
                get
                {
                    // Read-only and returned as the raw integer, not as a bool; -1 is passed as
                    // the default, distinct from 0 and 1.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\Interwoven\\WorkSite\\8.0\\EMM\\Config", "ForceFileOnSend", -1);
                }
            }

            /// <summary>
            /// In-memory override for PrivateOptionChecked: -1 means the setter has not run in this
            /// process, 0 or 1 is the last value set. Once set, the getter returns it without
            /// consulting the registry or configuration again.
            /// </summary>
            private static int m_nUserPrivate = -1;
            public static bool PrivateOptionChecked
            {
                get
                {
                    bool bRet = false;
                    if (m_nUserPrivate != -1)
                    {
                        bRet = m_nUserPrivate == 1;
                    }
                    else
                    {
                        // nInitValue is 1 when the IsPrivateMask bit is set in the toolbar's
                        // default filing options, otherwise 0.
                        int nInitValue = ((ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.IsPrivateMask) > 0) ? 1 : 0;
                        // ConfigFileReader.DefaultValueForPrivate picks the rule. Mode 1 forces
                        // true. Mode 2 uses the stored PrivateOption value, with the mask bit as
                        // its default. Mode 0 uses the mask bit alone. Any other mode leaves bRet
                        // false. Example: mode 2, mask bit set and nothing stored passes default
                        // 1, so the result is true.
                        if (ConfigFileReader.DefaultValueForPrivate == 1 || (ConfigFileReader.DefaultValueForPrivate == 2 && RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "PrivateOption", nInitValue) == 1) || (ConfigFileReader.DefaultValueForPrivate == 0 && nInitValue > 0))
                        {
                            bRet = true;
                        }
                    }
                    return bRet;
                }
                set
                {
                    // The cache is updated before the registry write, so the getter reflects the
                    // new choice even in modes 1 and 0, which ignore the registry.
                    m_nUserPrivate = (value) ? 1 : 0;
					bool bFilteredSetting = (ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.IsPrivateMask) > 0;
					// Only a choice that differs from the mask default is persisted. A choice
					// equal to it deletes PrivateOption, so a later read uses whatever default is
					// configured then. Example: with the mask bit set, setting true deletes the
					// entry and setting false writes 0.
					if (bFilteredSetting != value)
					{
						RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "PrivateOption", value ? 1 : 0);
					}
					else
					{
						RegistryHandler.DeleteDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "PrivateOption");
					}
				}
			}

			public static bool PrintOptionChecked
			{
				get
				{
					// With no stored PrintOption, the ShouldPrintMask bit, passed as the default,
					// decides. Unlike PrivateOptionChecked there is no cache and no mode, so every
					// read goes to the registry.
					int nInitValue = ((ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldPrintMask) > 0) ? 1 : 0;
					int nDWORDValue = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "PrintOption", nInitValue);
					return nDWORDValue == 1;
				}
				set
				{
					// Same delta-only storage as the private option: write 1 or 0 when the choice
					// differs from the ShouldPrintMask bit, delete the value when it matches.
					bool bFilteredSetting = (ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldPrintMask) > 0;
					if (bFilteredSetting != value)
					{
						RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "PrintOption", value ? 1 : 0);
					}
					else
					{
						RegistryHandler.DeleteDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "PrintOption");
					}
				}
			}

			public static bool DeleteOptionChecked
			{
				get
				{
					// Follows PrintOptionChecked, with ShouldDeleteMask giving the default for the
					// DeleteOption value.
					int nInitValue = ((ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldDeleteMask) > 0) ? 1 : 0;
					int nDWORDValue = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "DeleteOption", nInitValue);
					return nDWORDValue == 1;
				}
				set
				{
					// Writes only when the choice differs from the ShouldDeleteMask bit; a
					// matching choice removes DeleteOption.
					bool bFilteredSetting = (ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldDeleteMask) > 0;
					if (bFilteredSetting != value)
					{
						RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "DeleteOption", value ? 1 : 0);
					}
					else
					{
						RegistryHandler.DeleteDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "DeleteOption");
					}
				}
			}

			public static bool ApproveOptionChecked
			{
				get
				{
					// Follows PrintOptionChecked, with ShouldOpenForApproveMask giving the default
					// for ApproveOption.
					int nInitValue = ((ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldOpenForApproveMask) > 0) ? 1 : 0;
					int nDWORDValue = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "ApproveOption", nInitValue);
					return nDWORDValue == 1;
				}
				set
				{
					// Writes only when the choice differs from the ShouldOpenForApproveMask bit; a
					// matching choice removes ApproveOption.
					bool bFilteredSetting = (ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldOpenForApproveMask) > 0;
					if (bFilteredSetting != value)
					{
						RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "ApproveOption", value ? 1 : 0);
					}
					else
					{
						RegistryHandler.DeleteDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "ApproveOption");
					}
				}
			}

			public static bool DocketingOptionChecked
			{
				get
				{
					// Follows PrintOptionChecked, with ShouldDocketMask giving the default for
					// DocketingOption.
					int nInitValue = ((ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldDocketMask) > 0) ? 1 : 0;
					int nDWORDValue = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "DocketingOption", nInitValue);
					return nDWORDValue == 1;
				}
				set
				{
					// Writes only when the choice differs from the ShouldDocketMask bit; a
					// matching choice removes DocketingOption.
					bool bFilteredSetting = (ConfigFileReader.FilingToolBarDefaultFilingOptions & (int)FilingToolBarFilingOptions.ShouldDocketMask) > 0;
					if (bFilteredSetting != value)
					{
						RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "DocketingOption", value ? 1 : 0);
					}
					else
					{
						RegistryHandler.DeleteDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "DocketingOption");
					}
				}
			}

			public static bool RenameOptionChecked
			{
				get
				{
					// The default comes from DisplayRenameOnFiling rather than a toolbar mask: it
					// is checked only when that setting is 2, so with 0 or 1 the result is
					// unchecked unless a 1 is stored.
					int nInitValue = ConfigFileReader.DisplayRenameOnFiling == 2 ? 1 : 0;
					int nDWORDValue = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "RenameOption", nInitValue);
					return nDWORDValue == 1;
				}
				set
				{
					// Unlike the mask-based options, the value is written whenever
					// DisplayRenameOnFiling is positive, even if it equals the default. When that
					// setting is 0 or less, the entry is deleted and the passed value is dropped,
					// so a later read falls to default 0 and returns false.
					if (ConfigFileReader.DisplayRenameOnFiling > 0)
					{
						RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "RenameOption", value ? 1 : 0);
					}
					else
					{
						RegistryHandler.DeleteDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Config", "RenameOption");
					}
				}
			}
		}

        public static class FilingLocationsDialog
        {
            public static int LastFilingAction
            {
                get
                {
                    // Returned as a raw integer with -1 as the default, leaving callers to
                    // interpret the number.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\SendAndFile", "LastFilingAction", -1);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\SendAndFile", "LastFilingAction", value);
                }
            }

            public static int UpperPaneHeight
            {
                get
                {
                    // Stored under the Cache\UI key, with -1 as the default.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "FilingDialogPaneHeight", -1);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "FilingDialogPaneHeight", value);
                }
            }
            public static int ScaleFactor
            {
                get
                {
                    // Raw integer with 96 as the default; the WorkspaceView class keeps a separate
                    // ScaleFactor under its own key.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "ScaleFactor", 96);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "ScaleFactor", value);
                }
            }

            public static string Size
            {
                get
                {
                    // Uses the RegistryHandler overload that takes a key path with no hive
                    // argument, unlike the DWORD settings around it.
                    return RegistryHandler.GetStringValue("Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "FilingDialogSize", string.Empty);
                }

                set
                {
                    RegistryHandler.SetStringValue("Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "FilingDialogSize", value);
                }
            }

            public static bool EnableMultiSelection
            {
                get
                {
                    // The default comes from ConfigFileReader.EnableMultiSelectionDefaultValue, so
                    // the configuration decides until the user's 1 or 0 is written.
                    return (1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, CONSTANTS.UI_CACHE_PATH, "EnableMultiSelection", (ConfigFileReader.EnableMultiSelectionDefaultValue)));
                }

                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, CONSTANTS.UI_CACHE_PATH, "EnableMultiSelection", (value) ? 1 : 0);
                }
            }

            public static bool SearchForWorkspaces
            {
                get
                {
                    // As with multi-selection, ConfigFileReader supplies the default until a value
                    // is stored under the CONSTANTS.SEND_AND_FILE key.
                    return (1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, CONSTANTS.SEND_AND_FILE, "SearchForWorkspaces", ConfigFileReader.SearchForWorkspacesDefaultValue));
                }

                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, CONSTANTS.SEND_AND_FILE, "SearchForWorkspaces", (value) ? 1 : 0);
                }
            }

            public static bool EnableClientMatterDropDown
            {
                get
                {
                    // Off by default; only a stored 1 enables the drop-down.
                    return 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, CONSTANTS.CU_EMM_CONFIG, "EnableClientMatterDropDown", 0);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, CONSTANTS.CU_EMM_CONFIG, "EnableClientMatterDropDown", value ? 1 : 0);
                }
            }

            public static string BrowseLocationGroupsProgId
            {
                get
                {
                    return string.Empty;
                }
            }

            public static bool? FoldersSortOrder
            {
                get
                {
                    // Tri-state: a stored 1 gives true, 0 gives false, and the default -1 or any
                    // other number gives null.
                    int result = RegistryHandler.ReadDWORDValue(Registry.CurrentUser, CONSTANTS.CU_EMM_CONFIG, "FoldersSortOrder", -1);
                    return result == 0 || result == 1 ? (bool?)(result == 1) : null;

                }
                set
                {
                    if (value.HasValue)
                    {
                        RegistryHandler.SetDWORDValue(Registry.CurrentUser, CONSTANTS.CU_EMM_CONFIG, "FoldersSortOrder", value.Value ? 1 : 0);
                    }
                    else
                    {
                        // Null is stored as -1 rather than deleted, and the getter maps -1 back to
                        // null.
                        RegistryHandler.SetDWORDValue(Registry.CurrentUser, CONSTANTS.CU_EMM_CONFIG, "FoldersSortOrder", -1);
                    }
                }
            }
        }

		public static class EmmTaskPaneUserControl
		{
			public static int TextBoxWidth
			{
				get
				{
					// Each toolbar size defaults to 0 and is returned as the raw stored integer;
					// the setters write values unchecked.
					return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "TextBoxWidth", (int)0);
				}
				set
				{
					RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "TextBoxWidth", value);
				}
			}

			public static int InspectorTextBoxWidth
			{
				get
				{
					return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "InspectorTextBoxWidth", (int)0);
				}
				set
				{
					RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "InspectorTextBoxWidth", value);
				}
			}

            public static int SuggestionViewWidth
            {
                get
                {
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "SuggestionViewWidth", (int)0);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "SuggestionViewWidth", value);
                }
            }

			public static int SuggestionViewHeight
			{
				get
				{
					return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "SuggestionViewHeight", (int)0);
				}
				set
				{
					RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\Toolbar", "SuggestionViewHeight", value);
				}
			}

			public static string UserSelectedDB
			{
				get
				{
					return RegistryHandler.GetStringValue(Registry.CurrentUser + @"SOFTWARE\daldaTia\Work\10.0\EMM\Toolbar", "UserSelectedDB", "");
				}
				set
				{
					RegistryHandler.SetStringValue(Registry.CurrentUser + @"SOFTWARE\daldaTia\Work\10.0\EMM\Toolbar", "UserSelectedDB", value);
				}
			}
		}

        public static class WorkPane
        {
            public static int Width
            {
                get
                {
                    // Raw width with 0 as the default; the setter stores any integer.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneWidth", 0);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneWidth", value);
                }
            }

            public static bool GetPreviousWorkPaneOpenStatus(string explorerTitle)
            {
                // The explorer title is used as the registry value name, so each title keeps its
                // own open flag. A null or empty title returns false without a registry read
                // because && short-circuits.
                return !string.IsNullOrEmpty(explorerTitle)
                    && 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkPane\\OpenStatus", explorerTitle, 0);
            }
            public static void StoreWorkPaneOpenStatus(string explorerTitle, bool isOpen)
            {
                // Ignores null or empty titles, matching the getter, which reports them as closed.
                if (!string.IsNullOrEmpty(explorerTitle))
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkPane\\OpenStatus", explorerTitle, isOpen ? 1 : 0);
                }
            }


			public static bool Docked
			{
				get
				{
					// Docked by default; only a stored 0 or another non-1 value makes this false.
					return 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkPane", "Docked", 1);
				}
				set
				{
					RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkPane", "Docked", value ? 1 : 0);
				}
			}
		}

        public static class TrackerPane
        {
            public static int Width
            {
                get
                {
                    // Kept under the Tracker key tree rather than the EMM one used by WorkPane.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\Tracker\\Cache\\UI", "TrackerPaneWidth", 0);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\Tracker\\Cache\\UI", "TrackerPaneWidth", value);
                }
            }
            public static void StoreTrackerPaneOpenStatus(string explorerTitle, bool isOpen)
            {
                if (!string.IsNullOrEmpty(explorerTitle))
                {
                    // Mirrors StoreWorkPaneOpenStatus: one value per explorer title under the
                    // Tracker key, skipped for null or empty titles.
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\Tracker\\Pane\\OpenStatus", explorerTitle, isOpen ? 1 : 0);
                }
            } 
            public static bool GetPreviousTrackerPaneOpenStatus(string explorerTitle)
            {
                // Null or empty titles return false without a registry read.
                return !string.IsNullOrEmpty(explorerTitle)
                    && 1 == RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\Tracker\\Pane\\OpenStatus", explorerTitle, 0);
            }
        }

        public static class WorkPaneDialog
        {
            public static int Width
            {
                get
                {
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneDialogWidth", 0);
                }
                set
                {
                    // Widths of 250 or less are dropped and the previously stored width stays; 251
                    // is written.
                    if (value > 250)
                    {
                        RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneDialogWidth", value);
                    }
                }
            }
            public static int Height
            {
                get
                {
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneDialogHeight", 0);
                }
                set
                {
                    // Heights of 200 or less are dropped; only larger values replace the stored
                    // height.
                    if (value > 200)
                    {
                        RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneDialogHeight", value);
                    }
                }
            }

            public static int OpenStatus
            {
                get
                {
                    // Returned as a raw integer, with 0 as the default.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneDialogOpenStatus", 0);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "Software\\daldaTia\\Work\\10.0\\EMM\\Cache\\UI", "WorkPaneDialogOpenStatus", value);
                }
            }
        }

		public static class Timeouts
		{
			/// <summary>
			/// Initialized once when the class is first used; later registry changes are not seen
			/// until Reset runs.
			/// </summary>
			public static int ExplorerActivateTimeout { get; private set; } = GetSetting("ExplorerActivateTimeout", 300);
			/// <summary>
			/// 30000 is passed as the default when the value is absent.
			/// </summary>
			public static int NewInlineFolderTimeout { get; private set; } = GetSetting("NewInlineFolderTimeout", 30000);
			public static void Reset()
			{
				// Re-reads both values, with the same defaults as the initializers, so a caller
				// can pick up changed settings without restarting.
				ExplorerActivateTimeout = GetSetting("ExplorerActivateTimeout", 300);
				NewInlineFolderTimeout = GetSetting("NewInlineFolderTimeout", 30000);
			}
			/// <summary>
			/// Every timeout value name is looked up under the TimeoutSettings key.
			/// </summary>
			private static int GetSetting(string sValueName, int nDefaultValue)
			{
				return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\TimeoutSettings", sValueName, nDefaultValue);
			}
		}

        public static class WorkspaceView
        {
            public static GridColumn[] GridColumns
            {
                get
                {
                    GridColumn[] gridColumns = GetGridColumns();
                    // An empty result falls back to ConfigFileReader.DefaultWorkspaceViewColumns.
                    // This happens when nothing is stored or when no Columns token parses as an
                    // integer.
                    if (gridColumns.Length == 0)
                    {
                        return ConfigFileReader.DefaultWorkspaceViewColumns;
                    }

                    return gridColumns;
                }
                set
                {
                    // Splits the array into two parallel lists kept in separate registry values,
                    // widths first, then attribute IDs; position i in each string belongs to the
                    // same column.
                    ColumnWidths = GetWidthsFromGridColumns(value);
                    ColumnAttributeIDs = GetAttributeIDsFromGridColumns(value);
                }
            }

            public static int FirstColumnWidth
            {
                get
                {
                    // Stored apart from the ColumnWidths list, with 300 as the default.
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", "Column1Width", (int)300);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", "Column1Width", value);
                }
            }
            public static int ScaleFactor
            {
                get
                {
                    return RegistryHandler.ReadDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", "ScaleFactor", 96);
                }
                set
                {
                    RegistryHandler.SetDWORDValue(Registry.CurrentUser, "SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", "ScaleFactor", value);
                }
            }

            public static bool IsGridColumnPreferenceSet()
            {
                // True when Columns holds at least one integer token, regardless of what
                // ColumnWidths contains.
                return GetGridColumns().Length != 0;
            }

            static WSProfileAttributeID[] GetAttributeIDsFromGridColumns(GridColumn[] GridColumns)
            {
                List<WSProfileAttributeID> attributeIDs = new List<WSProfileAttributeID>();

                foreach (var v in GridColumns)
                    attributeIDs.Add(v.AttributeID);

                return attributeIDs.ToArray();
            }

            static int[] GetWidthsFromGridColumns(GridColumn[] GridColumns)
            {
                List<int> widths = new List<int>();

                foreach (var v in GridColumns)
                    widths.Add(v.Width);

                return widths.ToArray();
            }

            static GridColumn[] GetGridColumns()
            {
                // The attribute list drives the result: each parsed ID becomes a column, widths
                // are matched by position, a missing width becomes 100, and extra widths are
                // ignored. Example: Columns "3,7" with ColumnWidths "150" gives (3, 150) and (7,
                // 100).
                WSProfileAttributeID[] attributes = ColumnAttributeIDs;
                int[] widths = ColumnWidths;

                List<GridColumn> gridColumns = new List<GridColumn>();
                int i = 0;

                // If something goes wrong, stop at 100 columns.
                int maxColumns = 99;

                foreach (var v in attributes)
                {
                    gridColumns.Add(new GridColumn()
                    {
                        AttributeID = v,
                        Width = (i < widths.Length) ? widths[i] : 100
                    });

                    i++;

                    // i counts the columns already added, so the loop stops once i reaches 100,
                    // right after the 100th column is added.
                    if (i > maxColumns)
                    {
                        daldaTia.Utilities.Log.Info("GetGridColumns: column number exceeds 100 GridColumn items");
                        break;
                    }
                }

                return gridColumns.ToArray();
            }

            #region Column Setting Values

            static int[] GetColumnWidths(string sName)
            {
                List<int> widths = new List<int>();

                // Reads a comma-separated list; tokens that fail int.TryParse are skipped, so
                // "120,x,80" yields [120, 80], and an empty string yields an empty array.
                string sWidths = RegistryHandler.GetStringValue("SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", sName, string.Empty);

                if (!string.IsNullOrEmpty(sWidths))
                {
                    string[] vstrTokens = sWidths.Split(',');

                    foreach (string s in vstrTokens)
                    {
                        int i;

                        if (int.TryParse(s, out i))
                        {
                            widths.Add(i);
                        }
                    }
                }

                return widths.ToArray();
            }

            static void SetColumnWidths(string sName, int[] widths)
            {
                // Commas go only between items, so [120, 80] becomes "120,80". An empty array
                // writes an empty string, which GetColumnWidths reads back as no widths.
                StringBuilder sb = new StringBuilder();

                foreach (int i in widths)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(i.ToString());
                }

                RegistryHandler.SetStringValue("SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", sName, sb.ToString());
            }

            #endregion

            static int[] ColumnWidths
            {
                get
                {
                    return GetColumnWidths("ColumnWidths");
                }
                set
                {
                    SetColumnWidths("ColumnWidths", value);
                }
            }

            static WSProfileAttributeID[] ColumnAttributeIDs
            {
                get
                {
                    List<WSProfileAttributeID> ids = new List<WSProfileAttributeID>();

                    // Parsed like GetColumnWidths; each integer is cast to WSProfileAttributeID
                    // without checking that it is a defined member.
                    string sIDs = RegistryHandler.GetStringValue("SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", "Columns", string.Empty);

                    if (!string.IsNullOrEmpty(sIDs))
                    {
                        string[] vstrTokens = sIDs.Split(',');

                        foreach (string s in vstrTokens)
                        {
                            int i;

                            if (int.TryParse(s, out i))
                            {
                                ids.Add((WSProfileAttributeID)i);
                            }
                        }
                    }

                    return ids.ToArray();
                }
                set
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (var v in value)
                    {
                        // Each ID is stored as its integer value, the form the getter casts back.
                        int i = (int)v;

                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }

                        sb.Append(i.ToString());
                    }

                    RegistryHandler.SetStringValue("SOFTWARE\\daldaTia\\Work\\10.0\\EMM\\WorkspaceView", "Columns", sb.ToString());
                }
            }
        }
    }
}
