using System;
using UnityEngine;
using Xunit;

public class TabsTests
{
    [Fact]
    public void TabManagerShowsOnlyTheChosenTabsContent()
    {
        TestScene.Load();
        var root = new GameObject("Tabs");
        root.SetActive(false);
        var manager = root.AddComponent<UITabsManager>();
        var entryType = typeof(UITabsManager).GetNestedType("TabAndContent", System.Reflection.BindingFlags.NonPublic);
        var entries = Array.CreateInstance(entryType, 2);
        var tabs = new UITab[2];
        var contents = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            var tabGo = new GameObject("Tab" + i);
            tabGo.transform.SetParent(root.transform);
            tabs[i] = tabGo.AddComponent<UITab>();
            tabs[i].NormalState = new GameObject("Normal");
            tabs[i].SelectedState = new GameObject("Selected");
            contents[i] = new GameObject("Content" + i);
            object entry = Activator.CreateInstance(entryType);
            TestScene.SetField(entry, "tabButton", tabs[i]);
            TestScene.SetField(entry, "tabContent", new[] { contents[i] });
            entries.SetValue(entry, i);
        }
        TestScene.SetField(manager, "m_tabsAndTheirContent", entries);
        root.SetActive(true);

        TestScene.Frames(1);
        Assert.True(contents[0].activeSelf);
        Assert.False(contents[1].activeSelf);
        Assert.True(tabs[0].SelectedState.activeSelf);

        manager.ShowTab(1);
        Assert.False(contents[0].activeSelf);
        Assert.True(contents[1].activeSelf);
        Assert.True(tabs[1].Selected);
        Assert.False(tabs[0].SelectedState.activeSelf);
        Assert.True(tabs[0].NormalState.activeSelf);
        // The selected tab is drawn on top of the others.
        Assert.Equal(1, tabs[1].transform.GetSiblingIndex());

        manager.ShowTab(5);
        Assert.True(contents[1].activeSelf);
    }
}
