using UnityEngine;


// The Chair class is mainly used to position the actors which uses the stationon SelectableSlots.
// This can be onbtained via the SelectableSlots ant their SelctableObjectst

public class Chair : MonoBehaviour
{

	public Node.Dir direction;
	public SpriteRenderer dishRenderer;

	//Use Chair.Sit if Actor should sit down on the chair
	public void Sit(Actor actor)
	{
		// Moving the actor 0.05 toward the camera on z draws it in front of the chair.
		actor.transform.position = transform.position - new Vector3(0f, 0f, 0.05f);
		actor.EnableSitLegs(transform.position);
	}
}
