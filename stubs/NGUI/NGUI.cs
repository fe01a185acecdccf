// Stand-in for the NGUI widgets the game uses: a sprite that keeps its alpha, and a grid used for its transform.
using UnityEngine;

public class UISprite : MonoBehaviour {
    public float alpha = 1;
}

public class UIGrid : MonoBehaviour {}
