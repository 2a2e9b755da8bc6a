using UnityEngine;

/// <summary>
/// Keys are stored by their enum names (ToString()), so renaming a member would orphan values
/// players already saved.
/// </summary>
public enum WPlayerPrefsKey
{
    StartUpTimes,
    Global_volume,
    Music_volume,
    Effect_volume,
    Pre_manifest_version_code,
    Valid_full_manifest_version_code,
    Pre_language
}
