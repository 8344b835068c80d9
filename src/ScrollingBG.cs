using UnityEngine;

public class ScrollingBG : MonoBehaviour
{
    public Player player;
    float offsetY;

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
        // Repeat wraps the offset into [0,1); each frame adds the distance fallen divided by 12, so
        // it scrolls at 1/12 of the player's speed in texture units.
        offsetY = Mathf.Repeat(offsetY - Time.deltaTime * player.CurrentSpeed / 12f, 1);
        Vector2 offset = new Vector2(0f, offsetY);

        GetComponent<Renderer>().material.mainTextureOffset = offset;
	}
}
