/// <summary>
/// The kinds of generic alert: one that a downloaded bundle brings, and the missed recruit alert.
/// </summary>
public enum GenericAlertType
{
  Remote,
  MissedGacha
}
