using System;
using System.Collections.Generic;
using System.IO;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.FenbeLio.Services;
using UnityEngine;
using Xunit;

/// <summary>MelriLor.Core and the shared helpers: languages, key-value storage, settings and JSON.</summary>
public class CoreTests
{
    #region Change language

    [Fact]
    public void LanguagePopupListsTheLanguagesAndThePickedOneRelocalisesTheTextsAndIsKept()
    {
        var app = App.OnTitle();
        AppManager.DatabaseManager.LanguageDatabase.SetLanguage("English");
        try
        {
            var text = (LocaliseText)app.Host.Add(typeof(LocaliseText));
            text.Key = "Common_Button_OK";
            List<UiLanguageListEntry> entries = AddLanguagePopup(app);
            Assert.Equal(new[] { "ENGLISH", "ESPAÑOL" }, new[] { entries[0].regularButtonText.text, entries[1].regularButtonText.text });
            Assert.False(entries[2].transform.parent.gameObject.activeSelf);
            Assert.True(entries[0].deactivatedButton.activeSelf);

            entries[1].OnClicked();
            Assert.Equal("ACEPTAR", text.GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(entries[1].deactivatedButton.activeSelf && entries[0].regularButton.activeSelf);

            App.OnTitle();
            Assert.Equal("Spanish", AppManager.DatabaseManager.LanguageDatabase.CurrentLanguageResource);
            entries = AddLanguagePopup(app);
            Assert.True(entries[1].deactivatedButton.activeSelf);

            // Picking the language in use changes nothing
            int changes = 0;
            Action counted = () => changes++;
            LanguageDatabase.LanguageChanged += counted;
            entries[1].OnClicked();
            LanguageDatabase.LanguageChanged -= counted;
            Assert.Equal(0, changes);
            Assert.True(entries[1].deactivatedButton.activeSelf);
        }
        finally
        {
            AppManager.DatabaseManager.LanguageDatabase.SetLanguage("English");
        }
    }

    // The popup as its scene holds it: a header, then rows, each with its language entry
    private static List<UiLanguageListEntry> AddLanguagePopup(App app)
    {
        var popup = (UiChangeLanguagePopupManager)app.Host.Add(typeof(UiChangeLanguagePopupManager));
        TestScene.UiObject("Header", popup.UiLanguagesList);
        var entries = new List<UiLanguageListEntry>();
        for (int i = 0; i < 3; i++)
        {
            GameObject row = TestScene.UiObject("Row" + i, popup.UiLanguagesList);
            var entry = (UiLanguageListEntry)app.Host.Add(typeof(UiLanguageListEntry));
            entry.transform.SetParent(row.transform, false);
            entries.Add(entry);
        }
        popup.Initialise();
        return entries;
    }

    #endregion

    #region Key-value storage

    [Fact]
    public void DeviceKeepsItsUserInKeyValueStorageAcrossARestart()
    {
        App.OnTitle();
        long userId = AppManager.OnlineServiceManager.GetFenbeLioService<UserService>().CurrentUser.FenbeLioID;

        RestartStorage();
        App.OnTitle();
        Assert.Equal(userId, AppManager.OnlineServiceManager.GetFenbeLioService<UserService>().CurrentUser.FenbeLioID);
    }

    [Fact]
    public void KeyValueStorageKeepsWhatWasFlushedAndGivesTheDefaultForAMissingKey()
    {
        App.OnTitle();
        KeyValueStorage.SetValue("core4.name", "Ñandú 東京");
        KeyValueStorage.SetValue("core4.count", 7);
        KeyValueStorage.SetValue("core4.big", 1L << 40);
        KeyValueStorage.SetValue("core4.flag", true);
        KeyValueStorage.SetValue("core4.ratio", 0.25f);
        KeyValueStorage.SetValue("core4.gone", "x");
        KeyValueStorage.Remove("core4.gone");
        ListValue list = KeyValueStorage.SetList("core4.list", 1, 2);
        list.Add(3);
        list.RemoveAt(0);
        DictionaryValue dictionary = KeyValueStorage.SetDictionary("core4.dict", "a", 1, "b", "two");
        dictionary["c"] = true;
        dictionary.Remove("a");
        KeyValueStorage.Flush();
        // Changed after the last flush: lost when the app is killed
        KeyValueStorage.SetValue("core4.unsaved", 1);

        RestartStorage();
        Assert.Equal("Ñandú 東京", (string)KeyValueStorage.GetValue("core4.name", string.Empty));
        Assert.Equal(7, KeyValueStorage.GetValue("core4.count", 0).ToInt32(null));
        long big;
        Assert.True(KeyValueStorage.TryGetValue("core4.big", out big));
        Assert.Equal(1L << 40, big);
        Assert.True((bool)KeyValueStorage.GetValue("core4.flag", false));
        Assert.Equal(0.25f, (float)KeyValueStorage.GetValue("core4.ratio", 0f));
        Assert.False(KeyValueStorage.Contains("core4.gone"));
        Assert.False(KeyValueStorage.Contains("core4.unsaved"));
        Assert.True(KeyValueStorage.TryGetKeyValue("core4.list", out list));
        Assert.Equal(new[] { 2, 3 }, new[] { (int)list[0], (int)list[1] });
        Assert.Equal(2, list.Count);
        Assert.True(KeyValueStorage.TryGetKeyValue("core4.dict", out dictionary));
        Assert.Equal(new[] { "b", "c" }, new SortedSet<string>(dictionary.Keys));
        Assert.Equal("two", (string)dictionary["b"]);
        Assert.True((bool)dictionary["c"]);

        Assert.Equal(-1, KeyValueStorage.GetValue("core4.missing", -1).ToInt32(null));
        int missing;
        Assert.False(KeyValueStorage.TryGetValue("core4.missing", out missing));
        Assert.Equal(0, missing);
    }

    // The app is killed and opened again: only what reached the storage's file is read back
    private static void RestartStorage()
    {
        string path = Path.Combine(Application.persistentDataPath, "Shared.storage");
        byte[] onDisk = File.ReadAllBytes(path);
        KeyValueStorage.Instance.Dispose();
        File.WriteAllBytes(path, onDisk);
    }

    #endregion

    #region Settings

    [Fact]
    public void SettingsChangedInTheSettingsPopupAreKeptAcrossARestart()
    {
        var app = App.OnTitle();
        CFSettingsManager settings = AppManager.SettingsManager;
        settings.MusicEnabled = settings.SoundEffectsEnabled = true;
        settings.MusicVolume = settings.SoundEffectsVolume = 1f;
        settings.RecordRecruitmentDraft = false;
        try
        {
            var transitions = AppManager.TransitionManager;
            transitions.ShowPopup("SettingsPopup");
            App.RunUntil(() => !transitions.LoadInProgress);
            var popup = (UiSettingsManager)app.Host.Add(typeof(UiSettingsManager));
            popup.ToggleMusic();
            popup.SetSFXVolume(0.4f);
            popup.SetMusicVolume(0.3f);
            transitions.BackPressed();
            Assert.True(App.RunUntil(() => !transitions.IsPopupVisible), "the settings popup closed");
            AppManager.SettingsManager.RecordRecruitmentDraft = true;

            App.OnTitle();
            settings = AppManager.SettingsManager;
            Assert.False(settings.MusicEnabled);
            Assert.True(settings.SoundEffectsEnabled);
            Assert.Equal(0.3f, settings.MusicVolume);
            Assert.Equal(0.4f, settings.SoundEffectsVolume);
            Assert.True(settings.RecordRecruitmentDraft);

            popup = (UiSettingsManager)app.Host.Add(typeof(UiSettingsManager));
            Assert.True(popup.MusicOffBackground.gameObject.activeSelf);
            Assert.False(popup.MusicOnBackground.gameObject.activeSelf);
            Assert.Equal(0.4f, popup.SoundEffectsVolume.value);
        }
        finally
        {
            settings = AppManager.SettingsManager;
            settings.MusicEnabled = true;
            settings.MusicVolume = settings.SoundEffectsVolume = 1f;
            settings.RecordRecruitmentDraft = false;
        }
    }

    #endregion

    #region JSON of the requests

    [Fact]
    public void RequestBodyOfNestedDataAndUnicodeNamesComesBackFromTheServerUnchanged()
    {
        App.OnTitle();
        var state = AppManager.OnlineServiceManager.GetFenbeLioService<PrivateUserStateService>();
        string key = state.LocalDataKey;
        Dictionary<string, object> local = state.LocalData;
        var sent = new Dictionary<string, object>
        {
            { "name", "Ñandú \"東京\" \\ 🏈\n" },
            { "team", new Dictionary<string, object> { { "id", 3000000000L }, { "rating", -12 }, { "ratio", 0.1f }, { "scale", 2.5 } } },
            { "athletes", new List<object> { new Dictionary<string, object> { { "name", "Zoë" }, { "tags", new List<object> { "qb", 7, true, null } } }, new List<object>() } },
            { "empty", new Dictionary<string, object>() }
        };
        try
        {
            state.LocalDataKey = "core4_state";
            state.LocalData = sent;
            App.Complete(state.Store());
            App.Complete(state.Fetch());
        }
        finally
        {
            state.LocalDataKey = key;
            state.LocalData = local;
        }

        // Whole numbers read back as long, other numbers as double, as the callers cast them
        var expected = new Dictionary<string, object>
        {
            { "name", "Ñandú \"東京\" \\ 🏈\n" },
            { "team", new Dictionary<string, object> { { "id", 3000000000L }, { "rating", -12L }, { "ratio", 0.1 }, { "scale", 2.5 } } },
            { "athletes", new List<object> { new Dictionary<string, object> { { "name", "Zoë" }, { "tags", new List<object> { "qb", 7L, true, null } } }, new List<object>() } },
            { "empty", new Dictionary<string, object>() }
        };
        Assert.Equal(JSON.Serialise(expected), JSON.Serialise(state.ServerData));
        Assert.IsType<Dictionary<string, object>>(state.ServerData["team"]);
        Assert.IsType<List<object>>(state.ServerData["athletes"]);
        Assert.IsType<long>(((Dictionary<string, object>)state.ServerData["team"])["rating"]);
    }

    [Fact]
    public void JsonEscapesForTheWireAndRejectsWhatIsNotJson()
    {
        Assert.Equal("{\"n\":\"\\u00d1\\ud83c\\udfc8\"}", JSON.Serialise(new Dictionary<string, object> { { "n", "Ñ🏈" } }, false, true));
        Assert.Equal("{\"n\":\"Ñ\"}", JSON.Serialise(new Dictionary<string, object> { { "n", "Ñ" } }));
        Assert.Equal("[0.1,null,1]", JSON.Serialise(new object[] { 0.1f, double.NaN, DayOfWeek.Monday }));

        var parsed = (Dictionary<string, object>)JSON.Deserialise(" {\"a\": [1, -2.5e1, \"\\u00e9\\/\"], \"b\": {}} ");
        Assert.Equal(new List<object> { 1L, -25.0, "é/" }, parsed["a"]);
        Assert.Empty((Dictionary<string, object>)parsed["b"]);

        foreach (string bad in new[] { "", "{", "{\"a\":1,}", "[1] 2", "\"\\x\"", "{a:1}", "tru", "\"\\u12\"" })
        {
            Assert.Null(JSON.Deserialise(bad));
        }
    }

    #endregion
}
