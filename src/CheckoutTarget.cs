using UnityEngine;

//CheckoutTarget class is just an OrderTarget

public class CheckoutTarget : OrderTarget
{

}
