/// <summary>
/// An opponent found for a tournament match: the opponent's team and the opponent's rank in the
/// tournament table. The field names follow the server's answer.
/// </summary>
[System.Serializable]
public class MultiplayerOpponent
{
	public CFOpponent opponent;
	public int rank;

	public MultiplayerOpponent()
	{
	}

	public MultiplayerOpponent(CFOpponent theOpponent, int theRank)
	{
		opponent = theOpponent;
		rank = theRank;
	}
}
