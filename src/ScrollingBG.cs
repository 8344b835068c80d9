using UnityEngine;

public class ScrollingBG : MonoBehaviour
{
    public Player player;

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
        // Repeat wraps the offset into [0,1); dividing by 12 makes it scroll at 1/12 of the
        // player's speed in texture units.
        Vector2 offset = new Vector2(0f, Mathf.Repeat(-Time.time * player.CurrentSpeed / 12f, 1));

        GetComponent<Renderer>().material.mainTextureOffset = offset;
	}
}
