/*
 * Handles one pooled slide. ShowSlide places a sprite at a random rotation, scale and screen area
 * and fades it in; each StepSlide call from the show controller pushes it 0.01 further along z and
 * ages it by one, until at age 98 it fades out and on the next step is hidden at 99. Static tables
 * shared by all instances split the screen into a 3x3 grid and walk its cells in a shuffled order,
 * so consecutive slides land in different areas. PresenceTest and PresenceHit together send a
 * slide that no ray hit during the previous sweep straight to the fade stage.
 */
using UnityEngine;

public class SlideObjectController : MonoBehaviour
{
    /// <summary>
    /// Rotation is only about z, so the local-space Translate still moves the slide straight along
    /// world z.
    /// </summary>
    static readonly Vector3 itsStepUnit = new Vector3(0f, 0f, 0.01f);
    static readonly Color itsInitialColor = new Color(1f, 1f, 1f, 0f);
    static readonly Color itsNormalColor = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Static readonly values are read once at class initialisation; a slide is capped at half the
    /// screen width and three quarters of its height.
    /// </summary>
    static readonly float itsMaxWidth = Screen.width * 0.5f;
    static readonly float itsMaxHeight = Screen.height * 0.75f;

    Transform itsTransform;
    SpriteRenderer itsRenderer;
    BoxCollider2D itsCollider;
    /// <summary>
    /// Steps since the slide was shown: 0 to 97 live, 98 fading out, 99 hidden; Update animates
    /// only at 0 and 98.
    /// </summary>
    int itsAge;
    float itsSpriteAlpha;
    bool itsPresenceFlag = true;
    bool itsGoawayFlag;

    /// <summary>
    /// 0 marks the shared tables as not yet built.
    /// </summary>
    static int itsAreaTableSize = 0;
    static int itsAreaRandomIndex = 0;
    /// <summary>
    /// The first four cursor advances never swap table entries.
    /// </summary>
    static int itsSwapHold = 4;
    static float[] itsAreaL;
    static float[] itsAreaR;
    static float[] itsAreaT;
    static float[] itsAreaB;
    static int[] itsAreaRandomTable;

    void Awake()
    {
        // The first instance to wake builds the shared tables; cell index is row*3+column, with
        // row 0 at the bottom and edges as fractions of the allowed range, so index 5 (row 1,
        // column 2) has L 2/3, R 1, B 1/3, T 2/3.
        if (itsAreaTableSize == 0) {
            itsAreaTableSize = 9;
            itsAreaL = new float[itsAreaTableSize];
            itsAreaR = new float[itsAreaTableSize];
            itsAreaT = new float[itsAreaTableSize];
            itsAreaB = new float[itsAreaTableSize];
            for (int i0 = 0; i0 < 3; ++i0) {
                for (int i1 = 0; i1 < 3; ++i1) {
                    int w_index = i0 * 3 + i1;
                    itsAreaL[w_index] = i1 / 3.0f;
                    itsAreaR[w_index] = (i1 + 1) / 3.0f;
                    itsAreaT[w_index] = (i0 + 1) / 3.0f;
                    itsAreaB[w_index] = i0 / 3.0f;
                }
            }
            MakeRandomTable();
        }
        itsTransform = transform;
        itsRenderer = GetComponent<SpriteRenderer>();
        itsRenderer.enabled = false;
        itsCollider = GetComponent<BoxCollider2D>();
        itsCollider.enabled = false;
    }

    /// <summary>
    /// Starts from the fixed visiting order 0,8,6,2,3,5,1,7,4 and relabels its cells through
    /// w_base, which may be mirrored left to right, and whose column pairs 0/6, 1/7 and 2/8 may
    /// each be swapped top to bottom. With only the mirror applied, w_base is 2,1,0,5,4,3,8,7,6 and
    /// the order becomes 2,6,8,0,5,3,1,7,4.
    /// </summary>
    static void MakeRandomTable()
    {
        int[] w_base = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        int[] w_result = new int[itsAreaTableSize];
        itsAreaRandomTable = new int[] { 0, 8, 6, 2, 3, 5, 1, 7, 4 };
        int w_buffer;
        if (Random.value < 0.5){
            w_buffer = w_base[0]; w_base[0] = w_base[2]; w_base[2] = w_buffer;
            w_buffer = w_base[3]; w_base[3] = w_base[5]; w_base[5] = w_buffer;
            w_buffer = w_base[6]; w_base[6] = w_base[8]; w_base[8] = w_buffer;
        }
        if (Random.value < 0.5) {
            w_buffer = w_base[0]; w_base[0] = w_base[6]; w_base[6] = w_buffer;
        }
        if (Random.value < 0.5) {
            w_buffer = w_base[1]; w_base[1] = w_base[7]; w_base[7] = w_buffer;
        }
        if (Random.value < 0.5) {
            w_buffer = w_base[2]; w_base[2] = w_base[8]; w_base[8] = w_buffer;
        }
        for (int i0 = 0; i0 < itsAreaTableSize; ++i0) {
            w_result[i0] = w_base[itsAreaRandomTable[i0]];
        }
        for (int i1 = 0; i1 < itsAreaTableSize; ++i1) {
            itsAreaRandomTable[i1] = w_result[i1];
        }
     }

    void Update()
    {
        switch (itsAge) {
            case 0:
                if (itsSpriteAlpha < 1.0f) {
                    // Alpha rises by 10 per second, so the fade-in takes about 0.1 s; it runs only
                    // while the age is still 0.
                    itsSpriteAlpha += Time.deltaTime * 10.0f;
                    if (itsSpriteAlpha < 1.0f) {
                        itsRenderer.color = new Color(1f, 1f, 1f, itsSpriteAlpha);
                    }
                    else {
                        itsSpriteAlpha = 1.0f;
                        itsRenderer.color = itsNormalColor;
                    }
                }
                break;
            case 98:
                if (0.0f < itsSpriteAlpha) {
                    // Alpha falls by 0.2 per second, so a fade from full opacity takes about 5 s.
                    itsSpriteAlpha -= Time.deltaTime * 0.2f;
                    if (0.0f < itsSpriteAlpha) {
                        itsRenderer.color = new Color(1f, 1f, 1f, itsSpriteAlpha);
                    }
                    else {
                        itsSpriteAlpha = 0f;
                        itsRenderer.color = itsInitialColor;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// A forced-centre slide is shown unrotated at the origin and at native scale; any other slide
    /// gets a random angle, is scaled down (never up) so its rotated bounding box fits the caps,
    /// and is centred so that box stays on screen.
    /// </summary>
    public void ShowSlide(Sprite theSprite, float theAngleLimit, bool theForceCenterFlag)
    {
        itsAge = 0;
        float w_angle;
        float w_width = theSprite.rect.width;
        float w_height = theSprite.rect.height;
        Vector3 w_center;
        float w_scale;
        if (theForceCenterFlag) {
            w_angle = 0.0f;
            w_center = Vector3.zero;
            w_scale = 1.0f;
        }
        else {
            float w_boundWidth;
            float w_boundHeight;
            float w_limitX, w_limitY;
            if (0.0f < theAngleLimit) {
                w_angle = Random.Range(-theAngleLimit, theAngleLimit) * Mathf.Deg2Rad;
                // Bounding box of a rotated rectangle: hypot*cos(atan-|a|) equals w*cos a + h*sin
                // a; for 400x300 at 30 degrees this gives about 496 by 460.
                float w_hypot = Mathf.Sqrt(w_width * w_width + w_height * w_height);
                float w_atan = Mathf.Atan2(w_height, w_width);
                w_boundWidth = w_hypot * Mathf.Cos(w_atan - Mathf.Abs(w_angle));
                w_boundHeight = w_hypot * Mathf.Sin(w_atan + Mathf.Abs(w_angle));
            }
            else {
                w_angle = 0.0f;
                w_boundWidth = w_width;
                w_boundHeight = w_height;
            }
            // On a 1920x1080 screen the caps are 960 and 810, so a 2000x1000 box gets min(0.48,
            // 0.81), which is 0.48.
            w_scale = Mathf.Min(itsMaxWidth / w_boundWidth, itsMaxHeight / w_boundHeight);
            if (w_scale < 1.0f) {
                w_boundWidth *= w_scale;
                w_boundHeight *= w_scale;
            }
            else {
                w_scale = 1.0f;
            }
            // Half of the free space in pixels on each axis, so the centre may move this far
            // either side of the origin.
            w_limitX = (Screen.width - w_boundWidth) * 0.5f;
            w_limitY = (Screen.height - w_boundHeight) * 0.5f;
            w_center = RandomCenterPosition(w_limitX, w_limitY);
        }
        itsTransform.position = w_center;
        itsTransform.eulerAngles = new Vector3(0f, 0f, w_angle * Mathf.Rad2Deg);
        itsTransform.localScale = new Vector3(w_scale, w_scale, 1.0f);
        itsRenderer.sprite = theSprite;
        // Collider size is the unscaled sprite size in units; localScale then scales it along with
        // the transform.
        itsCollider.size = new Vector2(w_width * 0.01f, w_height * 0.01f);
        itsSpriteAlpha = 0.0f;
        itsRenderer.color = itsInitialColor;
        itsRenderer.enabled = true;
        itsCollider.enabled = true;
        itsGoawayFlag = false;
        itsPresenceFlag = true;
    }

    /// <summary>
    /// Takes the next cell from the shared order, maps its fractions onto -limit..+limit, picks a
    /// random point in that range, rounds it to whole pixels and converts to units. For limitX 480
    /// and column 2, x falls between 160 and 480 pixels, that is 1.6 to 4.8 units.
    /// </summary>
    Vector3 RandomCenterPosition(float theLimitX, float theLimitY)
    {
        int w_index = itsAreaRandomTable[itsAreaRandomIndex];
        NextRandomTable();
        float w_limitW = theLimitX * 2.0f;
        float w_limitLX = w_limitW * itsAreaL[w_index] - theLimitX;
        float w_limitRX = w_limitW * itsAreaR[w_index] - theLimitX;
        float w_posX = Mathf.Round(Random.Range(w_limitLX, w_limitRX)) * 0.01f;
        float w_limitH = theLimitY * 2.0f;
        float w_limitBY = w_limitH * itsAreaB[w_index] - theLimitY;
        float w_limitTY = w_limitH * itsAreaT[w_index] - theLimitY;
        float w_posY = Mathf.Round(Random.Range(w_limitBY, w_limitTY)) * 0.01f;
        return new Vector3(w_posX, w_posY, 0f);
    }

    /// <summary>
    /// Advances the shared cursor cyclically. Once the hold runs out, half of the calls swap the
    /// cell just used (cursor+8 is cursor-1) with the entry 5 or 6 ahead of the cursor; Range with
    /// ints excludes 7. The used cell is then picked again 6 or 7 slides later rather than 9.
    /// </summary>
    void NextRandomTable()
    {
        itsAreaRandomIndex = (itsAreaRandomIndex + 1) % itsAreaTableSize;
        if (0 < itsSwapHold) {
            itsSwapHold -= 1;
        }
        else if (Random.value < 0.5f) {
            int w_p0 = (itsAreaRandomIndex + 8) % itsAreaTableSize;
            int w_p1 = (itsAreaRandomIndex + Random.Range(5, 7)) % itsAreaTableSize;
            int w_buffer = itsAreaRandomTable[w_p0];
            itsAreaRandomTable[w_p0] = itsAreaRandomTable[w_p1];
            itsAreaRandomTable[w_p1] = w_buffer;
        }
    }

    /// <summary>
    /// Ages 0 to 97 move back 0.01 per call. A slide flagged to go away jumps to age 98 and is
    /// translated by the remaining steps, so it ends at the same depth as an unflagged slide at 98.
    /// The call after 98 hides it at 99, and 99 is inert until ShowSlide resets it.
    /// </summary>
    public void StepSlide()
    {
        if (itsAge < 98) {
            if (itsGoawayFlag) {
                itsTransform.Translate(itsStepUnit * (98 - itsAge));
                itsAge = 98;
            }
            else {
                itsTransform.Translate(itsStepUnit);
                itsAge += 1;
            }
        }
        else if (itsAge == 98) {
            itsTransform.Translate(itsStepUnit);
            itsAge = 99;
            itsRenderer.enabled = false;
            itsCollider.enabled = false;
        }
   }

    /// <summary>
    /// Hides the slide at once with no fade; age 99 stops both StepSlide and Update from acting on
    /// it.
    /// </summary>
    public void ClearSlide()
    {
        itsAge = 99;
        itsRenderer.enabled = false;
        itsCollider.enabled = false;
    }

    public void FadeSlide()
    {
        itsGoawayFlag = true;
    }

    /// <summary>
    /// Fading or hidden slides are skipped; ShowSlide sets the flag to true, so a new slide always
    /// survives its first test.
    /// </summary>
    public void PresenceTest()
    {
        if (!itsGoawayFlag && itsAge < 98) {
            if (!itsPresenceFlag) {
                itsGoawayFlag = true;
            }
            else {
                itsPresenceFlag = false;
            }
        }
    }

    public void PresenceHit()
    {
        itsPresenceFlag = true;
    }
}
