using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Every player profile, saved one file each under GetSavePath(), plus a file naming the current
/// one.
/// </summary>
public static class Profiles {
  internal const string Extension = ".profile";
  const string CurrentFile = "current.txt";

  static List<Profile> s_profiles = new List<Profile>();
  static Profile s_current = null;
  static List<string> s_corruptProfiles = new List<string>();
  // Holds GameState, inventory and journal while no profile is chosen.
  static Profile s_noProfile = new Profile(string.Empty);

  public static Profile current {
    get { return s_current; }
  }

  public static List<Profile> list {
    get { return s_profiles; }
  }

  public static List<string> corruptProfiles {
    get { return s_corruptProfiles; }
  }

  // The profile whose game is played: the current one, or the stand-in while there is none.
  internal static Profile player {
    get { return s_current != null ? s_current : s_noProfile; }
  }

  public static string GetSavePath() {
    // DoNotVerify: the folder may not exist yet (first start), and the path is still wanted.
    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData,
      Environment.SpecialFolderOption.DoNotVerify), App.COMPANY_NAME, App.PRODUCT_CODENAME);
  }

  /// <summary>
  /// Reads every profile file; one that cannot be read is left out and its name reported in
  /// corruptProfiles. Returns false when no profile is there (first start).
  /// </summary>
  public static bool Load() {
    s_profiles.Clear();
    s_current = null;
    s_noProfile = new Profile(string.Empty);
    s_corruptProfiles.Clear();

    string dir = GetSavePath();
    if(!Directory.Exists(dir)) {
      return false;
    }

    string[] files = Directory.GetFiles(dir, "*" + Extension);
    Array.Sort(files, StringComparer.Ordinal);
    foreach(string file in files) {
      try {
        s_profiles.Add(Profile.Load(file));
      }
      catch(Exception e) {
        LOG.Log("cannot read profile " + file + ": " + e.Message);
        s_corruptProfiles.Add(Path.GetFileNameWithoutExtension(file));
      }
    }
    if(s_profiles.Count == 0) {
      return false;
    }

    string currentPath = Path.Combine(dir, CurrentFile);
    string currentName = File.Exists(currentPath) ? File.ReadAllText(currentPath).Trim() : string.Empty;
    s_current = s_profiles.Find(p => p.name == currentName);
    if(s_current == null) {
      s_current = s_profiles[0];
    }
    return true;
  }

  public static void AddProfile(string name, bool makeCurrent) {
    Profile profile = new Profile(name);
    s_profiles.Add(profile);
    if(makeCurrent) {
      s_current = profile;
    }
  }

  // Makes the profile current and saves it as the one the next start loads.
  public static void Choose(Profile profile) {
    s_current = profile;
    Save();
  }

  public static void Delete(Profile profile) {
    s_profiles.Remove(profile);
    File.Delete(profile.fileName);
    if(s_current == profile) {
      s_current = null;
    }
  }

  public static void Save() {
    foreach(Profile profile in s_profiles) {
      profile.Save();
    }
    if(s_current != null) {
      Directory.CreateDirectory(GetSavePath());
      File.WriteAllText(Path.Combine(GetSavePath(), CurrentFile), s_current.name);
    }
  }

  public static void ApplyCurrent() {
    if(s_current != null) {
      UnityEngine.Screen.fullScreen = s_current.options.fullScreen;
    }
  }
}
