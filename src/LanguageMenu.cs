/*
 * Builds a drop-down of language choices and stores the chosen language code under a fixed
 * registry key. The menu starts with an "any language" entry tagged with an empty string. It is
 * followed by one entry for each configured language name found in the name-to-code table. The
 * entry whose code matches the stored value is checked, and the "any language" entry is checked
 * when nothing matches. Clicking an entry unchecks its siblings, checks it and stores its tag;
 * SelectedLanguage reads back the tag of the first checked entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Microsoft.Win32;
using daldaTia.iwObjects;
using daldaTia.Common.Properties;
using daldaTia.Utilities;

namespace teldeRa
{
    public class LanguageMenu
    {
        private readonly static string ROOT_KEY = @"Software\daldaTia\Work\10.0\EMM\SendAndFile";

        private readonly DevComponents.DotNetBar.ButtonX parentButton;

        /// <summary>
        /// Maps configured language names to the lower-case codes stored as button tags.
        /// PopulateLanguageMenu builds its own local table with the same pairs.
        /// </summary>
        public readonly Dictionary<string, string> m_languageIDIndex = new Dictionary<string, string>
        {
            ["ENGLISH"]= "en",
            ["GERMAN"]="de",
            ["FRENCH"]="fr",
            ["SPANISH"]="es",
            ["CHINESE"]="zh",
            ["JAPANESE"]="ja"
        };
        /// <summary>
        /// Leaves parentButton null, so ClearAllButtons does nothing and SelectedLanguage returns
        /// an empty string.
        /// </summary>
        public LanguageMenu()
        {
        }
         

        public void PopulateLanguageMenu(DevComponents.DotNetBar.ButtonX parentItem)
        {
            string LanguageSelected = this.GetLastSelectedLanguage();

            parentItem?.SubItems?.Clear();

            // Checked only when the stored value is empty. Its empty tag is what gets stored when
            // it is clicked.
            ButtonItem item = this.AddButton(parentItem, "&" + LocalizableResources.labelAnyLanguages, String.Empty, String.IsNullOrEmpty(LanguageSelected));
            bool LanguageFound = item.Checked;

            if (parentItem != null)
            {
                Dictionary<string, string> m_languageIDIndex;

                m_languageIDIndex = new Dictionary<string, string>{
                    { "ENGLISH", "en" },
                    { "GERMAN", "de" },
                    { "FRENCH", "fr" },
                    { "SPANISH", "es" },
                    { "CHINESE", "zh" },
                    { "JAPANESE", "ja" }
                };

                // The list is split on commas without trimming, and the names are matched
                // case-sensitively. In "ENGLISH, GERMAN", for example, " GERMAN" with its leading
                // space matches no key and is left out.
                foreach (string s in pelveVioEMMCommon.ConfigFileReader.LanguagesMenu.Split(','))
                {
                    if (m_languageIDIndex.ContainsKey(s))
                    {
                        //display the localized label based on the last selected language via daldaTia 
                        string languageLabel = getResourceLabelForLanguageKey(s);
                        // The stored value is lower-cased on read, so a stored "DE" becomes "de"
                        // and checks the German entry.
                        string sTag =  m_languageIDIndex[s].ToString();
                        ButtonItem langItem = this.AddButton(parentItem, languageLabel, sTag, sTag == LanguageSelected);
                        LanguageFound = LanguageFound || langItem.Checked;
                    }
                }

                // Falls back to "any language" when the stored code belongs to a language that is
                // not in the configured list.
                if (!LanguageFound)
                {
                    item.Checked = true;
                }
            }
        }

        /// <summary>
        /// Adds the same leading ampersand as the "any language" entry. Unknown keys return an
        /// empty string.
        /// </summary>
        public string getResourceLabelForLanguageKey(string languageKey)
        {
            switch (languageKey)
            {
                case "ENGLISH":
                    return "&" + LocalizableResources.labelEnglishLanguage;
                case "FRENCH":
                    return "&" + LocalizableResources.labelFrenchLanguage;
                case "GERMAN":
                    return "&" + LocalizableResources.labelGermanLanguage;
                case "CHINESE":
                    return "&" + LocalizableResources.labelChineseLanguage;
                case "SPANISH":
                    return "&" + LocalizableResources.labelSpanishLanguage;
                case "JAPANESE":
                    return "&" + LocalizableResources.labelJapaneseLanguage;
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Each new button is subscribed to onButtonClick, so every entry takes part in the
        /// single-selection behaviour.
        /// </summary>
        private ButtonItem AddButton(DevComponents.DotNetBar.ButtonX parentItem, string Text, string Tag, bool bChecked)
        {
            ButtonItem item = new ButtonItem
            {
                Text = Text,

                Checked = bChecked,
                Tag = Tag

            };

            parentItem.SubItems.Add(item);
            item.Click += this.onButtonClick;
            return item;
        }

        public string GetLastSelectedLanguage()
        {
            // Lower-cased, so the comparison with the lower-case tags in PopulateLanguageMenu does
            // not depend on case.
            return RegistryHandler.GetStringValue(ROOT_KEY, "SelectedLanguage", string.Empty).ToLowerInvariant();

        }

        public void StoreSelection(string value)
        {
            RegistryHandler.SetStringValue(ROOT_KEY, "SelectedLanguage", value);
        }


        private void ClearAllButtons()
        {
            if (parentButton != null)
            {
                foreach (ButtonItem buttonItem in parentButton.SubItems)
                {
                    buttonItem.Checked = false;
                }
            }
        }

        /// <summary>
        /// All tags are strings set by AddButton, so Tag.ToString() is the language code, or empty
        /// for "any language".
        /// </summary>
        protected void onButtonClick(object sender, EventArgs e)
        {
            ButtonItem buttonItem = sender as ButtonItem;
            if (buttonItem != null)
            {
                this.ClearAllButtons();
                buttonItem.Checked = true;
                this.StoreSelection(buttonItem.Tag.ToString());
            }
        }

        /// <summary>
        /// Keeps the parent so that later clicks and SelectedLanguage can walk its subitems.
        /// </summary>
        public LanguageMenu(ButtonX parent)
        {
            this.parentButton = parent;
            this.PopulateLanguageMenu(parent);
        }
    
        public string SelectedLanguage
        {

            get { return getSelectedButtonTag(); }
        }

 
        /// <summary>
        /// Returns the first checked entry in menu order, or an empty string when none is checked
        /// or there is no parent.
        /// </summary>
        private string getSelectedButtonTag()
        {
            if (parentButton != null)
            {
                foreach (ButtonItem button in parentButton.SubItems)
                {
                    if (button.Checked)
                    {
                        return button.Tag.ToString();

                    }
                }
            }
            return string.Empty;
        }
    }
}
