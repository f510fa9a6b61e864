using UnityEngine;


//CheckoutPoint is a special ServicePoint

public class CheckoutPoint : ServicePoint
{

}
