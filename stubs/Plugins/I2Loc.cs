// Stand-in for I2 Localization: languages and terms come from the language source file
// Resources/I2Languages ({"languages":[{"name":..,"code":..}],"terms":{"TERM":["text",..]}}),
// read on first use, one text a language in the languages' order. A term with no text in the
// current language reads as the first language's. Without the file there are no languages and no
// terms. {[NAME]} in a text is filled by the enabled RegisterGlobalParameters components.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static bool loaded;
        static List<string> names = new List<string>();
        static List<string> codes = new List<string>();
        static Dictionary<string, string[]> terms = new Dictionary<string, string[]>();
        static int current;
        internal static List<RegisterGlobalParameters> paramManagers = new List<RegisterGlobalParameters>();

        // Raised when the current language changes; each enabled Localize shows its term again.
        public static event Action OnLocalizeEvent;

        static LocalizationManager()
        {
            Engine.ResetState += () =>
            {
                current = 0;
                paramManagers.Clear();
                OnLocalizeEvent = null;
            };
        }

        static void SetCurrent(int i)
        {
            if (i < 0 || i == current)
            {
                return;
            }
            current = i;
            if (OnLocalizeEvent != null)
            {
                OnLocalizeEvent();
            }
        }

        static void Load()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;
            TextAsset source = Resources.Load<TextAsset>("I2Languages");
            if (source == null)
            {
                return;
            }
            using (JsonDocument doc = JsonDocument.Parse(source.text))
            {
                JsonElement element;
                if (doc.RootElement.TryGetProperty("languages", out element))
                {
                    foreach (JsonElement language in element.EnumerateArray())
                    {
                        names.Add(language.GetProperty("name").GetString());
                        codes.Add(language.GetProperty("code").GetString());
                    }
                }
                if (doc.RootElement.TryGetProperty("terms", out element))
                {
                    foreach (JsonProperty term in element.EnumerateObject())
                    {
                        List<string> texts = new List<string>();
                        foreach (JsonElement text in term.Value.EnumerateArray())
                        {
                            texts.Add(text.GetString());
                        }
                        terms[term.Name] = texts.ToArray();
                    }
                }
            }
        }

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return current < names.Count ? names[current] : string.Empty;
            }
            set
            {
                Load();
                SetCurrent(names.IndexOf(value));
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                Load();
                return current < codes.Count ? codes[current] : string.Empty;
            }
            set
            {
                Load();
                SetCurrent(codes.IndexOf(value));
            }
        }

        // The flags are accepted for the callers' sake; the source has no regions or disabled
        // languages, so only the exact name counts.
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            Load();
            return names.Contains(Language);
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(names);
        }

        // A term the source lacks reads as empty, which the game takes as "no translation"
        // (Item.cs logs it).
        public static string GetTermTranslation(string Term)
        {
            Load();
            string[] texts;
            if (Term == null || !terms.TryGetValue(Term, out texts) || texts.Length == 0)
            {
                return string.Empty;
            }
            string text = current < texts.Length && texts[current] != string.Empty ? texts[current] : texts[0];
            return Regex.Replace(text, @"\{\[(.*?)\]\}", m =>
            {
                foreach (RegisterGlobalParameters manager in paramManagers)
                {
                    string value = manager.GetParameterValue(m.Groups[1].Value);
                    if (value != null)
                    {
                        return value;
                    }
                }
                return m.Value;
            });
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term);
        }
    }

    // Shows its Term on the object's Text from its start, again at each language change while
    // enabled. The object's OnModifyLocalization handlers may rewrite MainTranslation first.
    public class Localize : MonoBehaviour
    {
        // The text being localized, which OnModifyLocalization callbacks may rewrite.
        public static string MainTranslation;

        public string Term;

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
        }

        void Start()
        {
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void OnLocalize()
        {
            MainTranslation = LocalizationManager.GetTermTranslation(Term);
            gameObject.SendMessage("OnModifyLocalization", SendMessageOptions.DontRequireReceiver);
            Text text = GetComponent<Text>();
            if (text)
            {
                text.text = MainTranslation;
            }
        }
    }

    public class LanguageSource : MonoBehaviour
    {
    }

    public interface IResourceManager_Bundles
    {
        T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
    }

    public class ResourceManager
    {
        static ResourceManager mInstance;

        static ResourceManager()
        {
            Engine.ResetState += () => mInstance = null;
        }

        public static ResourceManager pInstance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ResourceManager();
                }
                return mInstance;
            }
        }

        public List<IResourceManager_Bundles> mBundleManagers = new List<IResourceManager_Bundles>();
    }

    // Fills {[NAME]} parameters in every translation while enabled.
    public abstract class RegisterGlobalParameters : MonoBehaviour
    {
        void OnEnable()
        {
            LocalizationManager.paramManagers.Add(this);
        }

        void OnDisable()
        {
            LocalizationManager.paramManagers.Remove(this);
        }

        public virtual string GetParameterValue(string ParamName)
        {
            return null;
        }
    }
}
