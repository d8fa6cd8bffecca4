/// <summary>
/// The cloud copy of the save. Its keys all carry a "_" prefix, so it shares ZPlayerPrefs' store
/// without meeting the local keys; doCompare merges the two.
/// </summary>
public class IZPlayerPrefs : ZPlayerPrefs
{
}
