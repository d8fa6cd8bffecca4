// Stand-in for I2 Localization: languages and terms come from the language source file
// Resources/I2Languages ({"languages":[{"name":..,"code":..}],"terms":{"TERM":["text",..]}}),
// read on first use. Without the file there are no languages and no terms.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static bool loaded;
        static List<string> names = new List<string>();
        static List<string> codes = new List<string>();
        static Dictionary<string, string[]> terms = new Dictionary<string, string[]>();
        static int current;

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
                int i = names.IndexOf(value);
                if (i >= 0)
                {
                    current = i;
                }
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
                int i = codes.IndexOf(value);
                if (i >= 0)
                {
                    current = i;
                }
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
            if (Term == null || current >= names.Count || !terms.TryGetValue(Term, out texts) || current >= texts.Length)
            {
                return string.Empty;
            }
            return texts[current];
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term);
        }
    }

    public class Localize : MonoBehaviour
    {
        // The text being localized, which OnModifyLocalization callbacks may rewrite.
        public static string MainTranslation;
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

    public abstract class RegisterGlobalParameters : MonoBehaviour
    {
        public virtual string GetParameterValue(string ParamName)
        {
            return null;
        }
    }
}
