using System;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The season views of the campaign map (MapScrollSeasonsUpdater.seasonsRoots), as the PlayHub scene lays them
/// out: one for each season of the CampaignSeasonDatabase, each with its map (the background of the season's
/// map asset), its match buttons, its bowl match and the pools of what its matches show (helmets, trophies,
/// the animated next match, the bowl's states and the clouds over unplayed seasons).
/// </summary>
public static class CampaignSeasonViews
{
    public static UiCampaignSeasonPopulator[] Create(Transform parent, CampaignSeasonDatabase seasons)
    {
        UiCampaignSeasonPopulator[] roots = new UiCampaignSeasonPopulator[seasons.Count];
        for (int i = 0; i < roots.Length; ++i)
        {
            roots[i] = CreateSeason(parent, seasons.GetDefinitionByIndex(i));
        }
        return roots;
    }

    private static UiCampaignSeasonPopulator CreateSeason(Transform parent, CampaignSeasonDefinition definition)
    {
        GameObject root = new GameObject("Season" + definition.Id, typeof(RectTransform));
        root.SetActive(false);
        root.transform.SetParent(parent, false);

        UiCampaignSeasonPopulator season = root.AddComponent<UiCampaignSeasonPopulator>();
        season.seasonRect = (RectTransform)root.transform;
        season.poolProvider = CreatePools(root.transform);

        season.mapPopulator = Child<UiCampaignSeasonMapPopulator>(root.transform, "Map");
        season.mapPopulator.mapBackground = Child<MapImageComponent>(season.mapPopulator.transform, "Background");
        season.mapPopulator.mapBackground.ImageComponent = season.mapPopulator.mapBackground.gameObject.AddComponent<Image>();
        if (definition.MapAsset != null && definition.MapAsset.mapBackground != null)
        {
            season.mapPopulator.mapBackground.SpriteName = definition.MapAsset.mapBackground.name;
        }
        season.mapPopulator.mapPathDashed = Child<UIBezierPathImage>(season.mapPopulator.transform, "PathDashed");
        season.mapPopulator.mapPath = Child<UIBezierPathImage>(season.mapPopulator.transform, "Path");

        for (int i = 0; i < season.matchPopulators.Length; ++i)
        {
            season.matchPopulators[i] = MatchButton<UiCampaignMatchPopulator>(root.transform, "Match" + (i + 1));
        }

        UiCampaignBowlMatchPopulator bowl = MatchButton<UiCampaignBowlMatchPopulator>(root.transform, "Bowl");
        UiCampaignBowlWidgetPopulator widget = Child<UiCampaignBowlWidgetPopulator>(bowl.transform, "BowlWidget");
        widget.LockedRoot = Child<RectTransform>(widget.transform, "Locked").gameObject;
        widget.BowlTitleTextLocked = Child<LocaliseText>(widget.LockedRoot.transform, "BowlTitle");
        widget.SeasonTextLocked = Child<Text>(widget.LockedRoot.transform, "Season");
        widget.RequirementText = Child<Text>(widget.LockedRoot.transform, "Requirement");
        widget.UnLockedRoot = Child<RectTransform>(widget.transform, "Unlocked").gameObject;
        widget.BowlTitleTextUnLocked = Child<LocaliseText>(widget.UnLockedRoot.transform, "BowlTitle");
        widget.SeasonText = Child<Text>(widget.UnLockedRoot.transform, "Season");
        widget.TypeOfRewardText = Child<LocaliseText>(widget.UnLockedRoot.transform, "TypeOfReward");
        widget.CompleteText = Child<LocaliseText>(widget.UnLockedRoot.transform, "Complete");
        widget.QualifyText = Child<SmartText>(widget.UnLockedRoot.transform, "Qualify");
        widget.Prize = Child<SmartText>(widget.UnLockedRoot.transform, "Prize");
        bowl.bowlWidget = widget;
        season.bowlMatchPopulator = bowl;

        root.SetActive(true);
        return season;
    }

    // A match of the map: its number, and its button, which plays the match
    private static T MatchButton<T>(Transform parent, string name) where T : UiCampaignBaseMatchPopulator
    {
        T match = Child<T>(parent, name);
        match.matchNumberText = Child<Text>(match.transform, "Number");
        match.Button = match.gameObject.AddComponent<Button>();
        match.Button.onClick.AddListener(match.OnMatchClicked);
        return match;
    }

    // The pools, in the order of CampaignPoolProvider.PoolType
    private static CampaignPoolProvider CreatePools(Transform parent)
    {
        CampaignPoolProvider provider = Child<CampaignPoolProvider>(parent, "Pools");
        Transform pools = provider.transform;
        provider.SetPools(new MonoBehaviour[]
        {
            Pool<TeamHelmetObjectPool, UiTeamHelmetPopulator>(pools, "MatchHelmet", null),
            Pool<RectTransformPool, RectTransform>(pools, "MatchCompleted", null),
            Pool<MatchFinishedPool, UiCampaignTrophiesPopulator>(pools, "MatchFinished", trophies =>
            {
                foreach (string trophy in Enum.GetNames(typeof(CampaignSeasonDefinition.TrophyType)))
                {
                    Child<RectTransform>(trophies.transform, trophy);
                }
                trophies.topPlayersIndicator = Child<RectTransform>(trophies.transform, "TopPlayers").gameObject;
            }),
            Pool<MatchAnimatedPool, UiCampaignAnimatedMatchPopulator>(pools, "MatchAnimated", AnimatedMatch),
            Pool<MatchAnimatedPool, UiCampaignAnimatedMatchPopulator>(pools, "BowlMatchAnimated", AnimatedMatch),
            Pool<BowlMatchVictoryPool, UiCampaignBowlMatchVictoryPopulator>(pools, "BowlMatchVictory", null),
            Pool<BowlMatchNormalPool, UiCampaignBowlMatchNormalPopulator>(pools, "BowlMatchNormal",
                normal => normal.TrophiesRequiredText = Child<SmartText>(normal.transform, "TrophiesRequired")),
            Pool<CloudsPool, UiCampaignCloudPopulator>(pools, "SeasonClouds",
                clouds => clouds.cloudsCanvas = clouds.gameObject.AddComponent<Canvas>()),
        });
        return provider;
    }

    private static void AnimatedMatch(UiCampaignAnimatedMatchPopulator match)
    {
        match.animator = match.gameObject.AddComponent<Animator>();
        match.helmetPopulator = Child<UiTeamHelmetPopulator>(match.transform, "Helmet");
    }

    // A pool and its prefab, kept inactive under it as the pool's first instance is
    private static TPool Pool<TPool, T>(Transform parent, string name, Action<T> fill) where TPool : UIObjectPool<T> where T : Component
    {
        TPool pool = Child<TPool>(parent, name);
        GameObject prefab = new GameObject(name, typeof(RectTransform));
        prefab.SetActive(false);
        prefab.transform.SetParent(pool.transform, false);
        T component = typeof(T) == typeof(RectTransform) ? prefab.GetComponent<T>() : prefab.AddComponent<T>();
        if (fill != null)
        {
            fill(component);
        }
        pool.SetPrefab(prefab);
        return pool;
    }

    private static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent, false);
        return typeof(T) == typeof(RectTransform) ? child.GetComponent<T>() : child.AddComponent<T>();
    }
}
