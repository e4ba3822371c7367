/*
 * Holds profile attribute values in a dictionary keyed by attribute ID, and supplies the Outlook
 * UI context that hands out filing suggestions, responses and recent locations. A WFilingProfile
 * is filled once, at construction. It first tries to enumerate an IWEnumerableProfile. If that is
 * not possible or fails, it reads a fixed list of IDs one by one. OutlookUIApplicationContext is
 * created only through GetInstance and keeps the values it was given. It also turns
 * recent-location Hashtables from the suggestion database into WFilingLocation objects.
 */
using daldaTia.IWInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;

namespace teldeRa
{
    public class WFilingProfile : daldaTia.Work.Tools.IWFilingProfile, IEnumerable<KeyValuePair<WSProfileAttributeID, object>>
    {
        /// <summary>
        /// Backing store for every attribute; because values go in through Add, each ID can be set
        /// only once per instance.
        /// </summary>
        private readonly Dictionary<WSProfileAttributeID, object> profileValues = new Dictionary<WSProfileAttributeID, object>();

        /// <summary>
        /// IDs read one at a time when the source profile cannot be enumerated; they are copied in
        /// the order listed here.
        /// </summary>
        private readonly WSProfileAttributeID[] attributesToCopy = new WSProfileAttributeID[]
        {
            (WSProfileAttributeID)25, (WSProfileAttributeID)26, (WSProfileAttributeID)27, (WSProfileAttributeID)28,
            (WSProfileAttributeID)29, (WSProfileAttributeID)30, (WSProfileAttributeID)31, (WSProfileAttributeID)32,
            (WSProfileAttributeID)33, (WSProfileAttributeID)34, (WSProfileAttributeID)35, (WSProfileAttributeID)36,
            (WSProfileAttributeID)37, (WSProfileAttributeID)38, (WSProfileAttributeID)39, (WSProfileAttributeID)40,
            (WSProfileAttributeID)41, (WSProfileAttributeID)42, (WSProfileAttributeID)43, (WSProfileAttributeID)44,
            (WSProfileAttributeID)45, (WSProfileAttributeID)46, (WSProfileAttributeID)47, (WSProfileAttributeID)48,
            (WSProfileAttributeID)49, (WSProfileAttributeID)50, (WSProfileAttributeID)51, (WSProfileAttributeID)52,
            (WSProfileAttributeID)53, (WSProfileAttributeID)54, (WSProfileAttributeID)60, (WSProfileAttributeID)61,
            (WSProfileAttributeID)62, (WSProfileAttributeID)63, (WSProfileAttributeID)64, (WSProfileAttributeID)65,
            (WSProfileAttributeID)66, (WSProfileAttributeID)67, (WSProfileAttributeID)68, (WSProfileAttributeID)69,
            (WSProfileAttributeID)70, (WSProfileAttributeID)71, (WSProfileAttributeID)72, (WSProfileAttributeID)73,
            (WSProfileAttributeID)8, (WSProfileAttributeID)77, (WSProfileAttributeID)9, (WSProfileAttributeID)78,
            (WSProfileAttributeID)17, (WSProfileAttributeID)0, (WSProfileAttributeID)125, (WSProfileAttributeID)126,
            (WSProfileAttributeID)4, (WSProfileAttributeID)3
        };

        /// <summary>
        /// Empty profile, used as the starting point for a response that callers fill through
        /// SetAttributeValueByID.
        /// </summary>
        public WFilingProfile()
        { }

        public WFilingProfile(IWProfile profile)
        {
            // A null profile gives an empty instance; the per-ID copy runs only when enumeration
            // is unavailable or threw.
            if (profile != null && !TryEnumerateProfile(profile))
            {
                try
                {
                    foreach (WSProfileAttributeID attributeId in attributesToCopy)
                    {
                        object oValue = profile.GetAttributeValueByID(attributeId);
                        // Null values are skipped, so GetAttributeValueByID returns null for them
                        // just as it does for absent IDs.
                        if (oValue != null)
                        {
                            SetAttributeValueByID(attributeId, oValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the loop and is logged, not rethrown; IDs copied before
                    // it stay in the dictionary.
                    daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.ExceptionTypeError, ex, ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns true only when the whole enumeration finished. A profile that is not enumerable,
        /// or whose enumeration throws, returns false, so the caller falls back to the ID list.
        /// </summary>
        private bool TryEnumerateProfile(IWProfile profile)
        {
            bool enumerated = false;

            if (profile is IWEnumerableProfile enumerableProfile)
            {
                try
                {
                    foreach (DictionaryEntry item in enumerableProfile)
                    {
                        if (item.Value == null)
                        {
                            continue;
                        }

                        // Keys of any other type are ignored silently.
                        if (item.Key is WSProfileAttributeID id)
                        {
                            SetAttributeValueByID(id, item.Value);
                        }
                    }

                    enumerated = true;
                }
                catch (Exception ex)
                {
                    daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.ExceptionTypeError, ex, ex.Message);
                }
            }

            return enumerated;
        }

        public void SetAttributeValueByID(WSProfileAttributeID AttributeID, object oValue)
        {
            // Dictionary.Add throws ArgumentException when the ID is already present, so setting
            // the same ID twice fails instead of overwriting.
            profileValues.Add(AttributeID, oValue);
        }

        public object GetAttributeValueByID(WSProfileAttributeID AttributeID)
        {
            // A missing ID gives null rather than a KeyNotFoundException.
            if (!profileValues.ContainsKey(AttributeID))
            {
                return null;
            }

            return profileValues[AttributeID];
        }

        public IEnumerator<KeyValuePair<WSProfileAttributeID, object>> GetEnumerator()
        {
            return profileValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class OutlookUIApplicationContext : daldaTia.Work.Tools.IOutlookUIContext
    {
        public bool IsNetworkConnected
        {
            get
            {
                // Queried on every read, so the value reflects the connection at that moment, not
                // at construction.
                return GetCurrentConnectivityState();
            }
        }
         
        public daldaTia.Work.Tools.OutlookUIButtonContext ButtonContext { get; private set; }

        public List<daldaTia.Work.Tools.IWFilingLocation> FilingSuggestions { get; private set; }

        public daldaTia.Work.Tools.IWFilingLocation SelectedLocation { get; private set; }

        public daldaTia.Work.Tools.IWFilingOptions FilingOptions { get; private set; }

        public IntPtr ParentWindow { get; private set; }
         
        public bool IsUnsentMessage { get; private set; }

        /// <summary>
        /// Every value is stored exactly as given, with no null checks; the suggestions list is the
        /// caller's own list object, not a copy.
        /// </summary>
        private OutlookUIApplicationContext(daldaTia.Work.Tools.OutlookUIButtonContext context,
                                            List<daldaTia.Work.Tools.IWFilingLocation> listFilingSuggestions,
                                            daldaTia.Work.Tools.IWFilingLocation oSelectedLocation,
                                            daldaTia.Work.Tools.IWFilingOptions oFilingOptions,
                                            System.IntPtr oParentWindow, 
                                            bool bIsUnsentMessage)
        {
            ButtonContext = context;
            FilingSuggestions = listFilingSuggestions;
            SelectedLocation = oSelectedLocation;
            FilingOptions = oFilingOptions;
            ParentWindow = oParentWindow;
            IsUnsentMessage = bIsUnsentMessage;
        }

        public static OutlookUIApplicationContext GetInstance(daldaTia.Work.Tools.OutlookUIButtonContext context, List<daldaTia.Work.Tools.IWFilingLocation> 
            listFilingSuggestions, daldaTia.Work.Tools.IWFilingLocation oSelectedLocation, daldaTia.Work.Tools.IWFilingOptions oFilingOptions, 
            IntPtr oParentWindow, bool bIsUnsentMessage)
        {
            return new OutlookUIApplicationContext(context, listFilingSuggestions, oSelectedLocation, oFilingOptions, oParentWindow, bIsUnsentMessage);
        }

        private static bool GetCurrentConnectivityState()
        {
            int stateFlags;
            // The state flags output is discarded; only the boolean result of the native call is
            // used.
            return NativeMethods.InternetGetConnectedState(out stateFlags, 0);
        }           

        //From IOutlookUIContext.
        public daldaTia.Work.Tools.IOutlookActionResponse CreateResponse()
        {
            // Each call returns a new response with no destinations, an empty profile and every
            // option off.
            return new WOutlookCustomActionResponse();
        }

        public List<daldaTia.Work.Tools.IWFilingLocation> GetRecentFilingLocations()
        {
            List<daldaTia.Work.Tools.IWFilingLocation> locations = new List<daldaTia.Work.Tools.IWFilingLocation>();
            try
            {
                // A missing suggestion database yields null here, and the method returns an empty
                // list.
                List<Hashtable> htLocations = Globals.SuggestionDB?.GetRecentLocationsEx();
                if (htLocations != null)
                {
                    foreach (Hashtable htLocation in htLocations)
                    {
                        if (htLocation != null)
                        {
                            locations.Add(new WFilingLocation(htLocation));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, and the locations collected so far are still returned.
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.ExceptionTypeError, ex, ex.Message); 
            }
            return locations;
        }
    }
}
