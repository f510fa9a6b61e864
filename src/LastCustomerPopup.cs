/// <summary>
/// Popup that plays the last-customer UI sound on the audio manager's object.
/// </summary>
public class LastCustomerPopup : Popup
{
    public void PlayLastCustomerSound()
    {
        M.AM.PlaySound(UISoundMarker.lastCustomer, M.AM.gameObject);
    }
}
