/*
 * Floating combat-state label that ScrollTextManager.ShowText creates for the fixed state names.
 * Start picks the sprite for the message, records the spawn position and registers with HexMap.
 * Once time seconds have passed, Update frees the slot through ScrollTextManager.Remove, which may
 * spawn the next waiting text, then destroys itself and checks out from HexMap. FixedUpdate
 * meanwhile drifts it upward and fades it.
 */
using UnityEngine;

public class ScrollingCombatState : MonoBehaviour {

    public float speed = 100;
    float offset;
    Vector2 initScreenPos;
    public string message;
    public float time;
    float startTime = 0;
    float alpha = 1;
    tk2dSprite sprite;
    Renderer rend;
    Vector3 initPos;

    // Use this for initialization
    void Start()
    {
        // Captured before any movement because this is the exact slot key that ShowText set right
        // after instantiating.
        initPos = transform.position;
        sprite = GetComponent<tk2dSprite>();
        startTime = Time.time;
        HexMap.Instance.RegisterEventToActionID();
        rend = GetComponent<Renderer>();
        if (message == "CombatFatigue")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("combat_fatigue");
        }
        if (message == "Supressed" || message == "KnockedOut")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("suppressed");
        }
        if (message == "Penetrated")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("penetrated");
        }
        if (message == "Dodge")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("dodge");
        }
        if (message == "Deflected")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("Deflected");
        }
        if (message == "Missed")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("miss");
        }
        if (message == "Routed")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("Routed");
        }
        if (message == "Immobile")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("immobile");
        }
        if (message == "Supplies added!")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("supply");
        }
        if (message == "Initiative")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("initiative");
        }
        if (message == "Flanked")
        {
            sprite.spriteId = sprite.GetSpriteIdByName("flanked_text");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // time comes from the prefab or inspector; at 0 the label is removed on its first frame.
        if (Time.time > startTime + time)
        {
            ScrollTextManager.Instance.Remove(initPos);
            Destroy(gameObject);
            HexMap.Instance.CheckoutEventToActionID();
        }
    }

    void FixedUpdate()
    {
        // Alpha falls 0.005 per fixed step and is never clamped; at Unity's default 0.02 s step it
        // reaches 0 after 4 s.
        alpha -= 0.005f;
        transform.Translate(new Vector3(0, speed / 1000, 0));
        rend.material.SetFloat("_BlendFactor", alpha);
    }
}
