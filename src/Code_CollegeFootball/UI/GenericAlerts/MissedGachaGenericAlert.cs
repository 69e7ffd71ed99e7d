/// <summary>
/// Alert with no data of its own whose type always reports MissedGacha.
/// </summary>
public class MissedGachaGenericAlert : GenericAlert
{
  public override GenericAlertType AlertType
  {
    get
    {
      return GenericAlertType.MissedGacha;
    }
  }
}
