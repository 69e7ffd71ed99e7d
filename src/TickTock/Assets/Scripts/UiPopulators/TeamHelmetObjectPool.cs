public class TeamHelmetObjectPool : UIObjectPool<UiTeamHelmetPopulator> {}
