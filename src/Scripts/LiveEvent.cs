using MelriLor.FenbeLio;

public class LiveEvent
{
	public int ID { get; private set; }
	public long EndTimestamp { get; private set; }
	public int CostRow { get; private set; }
	public string GUID { get; private set; }
	public LiveEventDescription EventDescription { get; set; }

	public bool ParseFenbeLioEvent(MelriLor.FenbeLio.Services.LimitedTimeEvent lte) {

		EndTimestamp = lte.EndTimeRaw;
		ID = lte.ID;

		System.Collections.Generic.Dictionary<string,object> data;
		
		if(Helpers.TryGetTypedValue<System.Collections.Generic.Dictionary<string,object>>(lte.Data, "live_event", out data))
		{
			string guid;
			if(Helpers.TryGetTypedValue<string>(data, "guid", out guid))
				GUID = guid;
			
			int costRow;
			Helpers.TryGetNumericValue<int>(data, "costRow", -1, out costRow);
			CostRow = costRow;
		}

		return true;
	}
}
