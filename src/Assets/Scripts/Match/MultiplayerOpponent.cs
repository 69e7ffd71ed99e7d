/// <summary>
/// An opponent found for a tournament match: the opponent's team and the opponent's rank in the
/// tournament table. The server's answer is each rival's record, with its rank beside it.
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
