/// <summary>
/// Shown when a purchase or a restore fails; OK tries again.
/// </summary>
public class MenuIAP_Fail : Menu {
}
