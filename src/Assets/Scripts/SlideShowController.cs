/*
 * Runs the show from a Start coroutine: it shows a title slide, selects the saved or first folder
 * entry, then loops, stepping every slide and showing the next image once per interval until
 * Escape sets the quit request, and then clears slides, closes the UI and quits. Slides come from
 * a ring of up to 100 pooled slide objects, and images are chosen through a shuffled index table
 * that is lightly reshuffled on each show. Update handles keys for the settings and help canvases,
 * and the public methods serve the settings UI and save choices to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class SlideShowController : MonoBehaviour
{
    [SerializeField] ClockDisplay itsClockDisplay;
    [SerializeField] InfoManager itsInfoManager;
    [SerializeField] GameObject itsSettingCanvas, itsHelpCanvas, itsMessageCanvas;
    [SerializeField] GameObject itsSlideObject;
    [SerializeField] Sprite itsTitleSprite, itsAbsentSprite;

    /// <summary>
    /// Slots are created on first use; the index wraps from 99 to 0, so a slot is reused after 100
    /// shows, by which time StepSlide has hidden it.
    /// </summary>
    SlideObjectController[] itsSlideArray = new SlideObjectController[100];
    Transform itsTransform;
    SlideFileAccess itsSlideFile;
    MouseTracker itsMouseTracker;
    /// <summary>
    /// 0 means no canvas, 1 means settings is open, 2 means help is open.
    /// </summary>
    int itsUiMode;

    int itsNextSlideIndex;
    int itsIntervalIndex;
    float itsIntervalValue = 5.0f;
    float itsSlideTime;
    /// <summary>
    /// Number of slides that advance after about 0.5 s instead of the full interval; ClearSlide
    /// sets it to 7.
    /// </summary>
    int itsStartupCount = 6;
    bool itsOperationFlag;
    bool itsQuitRequest;

    /// <summary>
    /// Interval choices in seconds; only the index is saved.
    /// </summary>
    readonly int[] itsIntervalTable = { 5, 10, 20, 30 , 45 , 60 , 90 };

    readonly float itsScreenWidth = Screen.width;
    readonly float itsScreenHeight = Screen.height;
    readonly Vector2 itsZeroVector = Vector2.zero;

    int itsFileTarget = -1;
    string[] itsEntryNames;
    int itsFileCount;
    int itsFileIndex;
    int[] itsRandomTable;

    bool itsPresenceTestingFlag;
    int itsPresenceTestingCount;

    void Awake()
    {
        itsTransform = transform;
        itsSlideFile = GetComponent<SlideFileAccess>();
        itsMouseTracker = GetComponent<MouseTracker>();
        itsIntervalIndex = PlayerPrefs.GetInt("UserPrefs_IntervalIndex", 0);
        itsIntervalValue = itsIntervalTable[itsIntervalIndex];
    }

    IEnumerator Start()
    {
        itsMouseTracker.SetAutoMode(true);

        yield return new WaitForSeconds(0.25f);

        ShowTitle();

        yield return new WaitForSeconds(0.1f);

        InitializeTarget();

        yield return null;

        // Update ignores all keys until this flag is set.
        itsOperationFlag = true;

        yield return new WaitForSeconds(1.9f);

        while (!itsQuitRequest) {
            ShowNext();
            itsSlideTime = Time.time;
            yield return new WaitForSeconds(0.15f);
            if (itsUiMode == 0) {
                // Collection runs only while no canvas is open, 0.15 s after the new image was
                // loaded.
                System.GC.Collect();
            }
            // The count grows only while no sweep runs and is not reset here, so after the tenth
            // slide a new sweep starts on each slide whenever the previous sweep has ended.
            if (!itsPresenceTestingFlag) {
                ++itsPresenceTestingCount;
                if (10 <= itsPresenceTestingCount) {
                    itsPresenceTestingFlag = true;
                    StartCoroutine("PresenceTestSequence");
                }
            }
            // Polls every 0.1 s until the interval passes or quit is requested; while the startup
            // count lasts it breaks after 0.5 s, so the first six slides appear about 0.6 s apart.
            while (!itsQuitRequest && Time.time < itsSlideTime + itsIntervalValue) {
                if (0 < itsStartupCount && itsSlideTime + 0.5f < Time.time) {
                    itsStartupCount--;
                    break;
                }
                else {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        yield return new WaitForSeconds(0.1f);

        // Shutdown: hide every slide, close any open canvas, let the clock and info displays
        // finish, then turn off mouse auto mode before quitting.
        foreach (SlideObjectController theObject in itsSlideArray) {
            theObject?.ClearSlide();
        }

        if (0 < itsUiMode) {
            itsSettingCanvas.SetActive(false);
            itsHelpCanvas.SetActive(false);
       }
        if (itsMessageCanvas.activeSelf) {
            itsMessageCanvas.SetActive(false);
        }

        itsClockDisplay.QuitApp();
        itsInfoManager.QuitApp();

        yield return new WaitForSeconds(0.1f);
        itsMouseTracker.SetAutoMode(false);
        yield return new WaitForSeconds(0.1f);

        if (Application.isEditor) {
            print("QUIT");
        }
        else {
            Application.Quit();
        }
    }

    /// <summary>
    /// Calls PresenceTest on every slide, which judges the previous sweep's hits and clears the
    /// flags, then casts zero-length rays on a 0.02-unit grid centred on the origin, marking the
    /// collider each ray reports. On 1920x1080 this is 960x540 rays with offsets 9.6 and 5.4 units;
    /// it yields every ceil(2.7)=3 rows, so a sweep spans about 180 frames.
    /// </summary>
    IEnumerator PresenceTestSequence()
    {
        int theStepX = Mathf.RoundToInt(itsScreenWidth * 0.5f);
        int theStepY = Mathf.RoundToInt(itsScreenHeight * 0.5f);
        int theStepBreak = Mathf.CeilToInt(0.005f * theStepY);
        float theOffsetX = itsScreenWidth * 0.005f;
        float theOffsetY = itsScreenHeight * 0.005f;

        yield return null;

        foreach (SlideObjectController theObject in itsSlideArray) {
            theObject?.PresenceTest();
        }

        RaycastHit2D w_hit;
        for (int theIndexY = 0; theIndexY < theStepY; ++theIndexY) {
            for (int theIndexX = 0; theIndexX < theStepX; ++theIndexX) {
                w_hit = Physics2D.Raycast(new Vector2(theIndexX * 0.02f - theOffsetX, theIndexY * 0.02f - theOffsetY), itsZeroVector);
                w_hit.collider?.GetComponent<SlideObjectController>()?.PresenceHit();
            }
            if ((theIndexY % theStepBreak) == 0) {
                yield return null;
            }
        }

        itsPresenceTestingFlag = false;
    }

    /// <summary>
    /// Escape sets the quit request and clears the operation flag, so key handling stops while
    /// Start's loop winds down. '.' toggles settings and 'h' toggles help, each switching straight
    /// across from the other canvas, and mouse auto mode is off while a canvas is open. With no
    /// canvas open, any other key except c and i shows the message canvas.
    /// </summary>
    void Update()
    {
        if (itsOperationFlag) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (itsQuitRequest) {
                    itsMouseTracker.SetAutoMode(false);
                    if  (Application.isEditor) {
                        print("ABORT");
                    }
                    else {
                        Application.Quit();
                    }
                }
                else {
                    itsOperationFlag = false;
                    itsQuitRequest = true;
                }
            }
            else if (Input.GetKeyDown("[.]") || Input.GetKeyDown(".")) {
                if (itsUiMode == 0) {
                    itsSettingCanvas.SetActive(true);
                    itsMouseTracker.SetAutoMode(false);
                    itsUiMode = 1;
                }
                else if (itsUiMode == 1) {
                    itsSettingCanvas.SetActive(false);
                    itsMouseTracker.SetAutoMode(true);
                    itsUiMode = 0;
               }
                else if (itsUiMode == 2) {
                    itsHelpCanvas.SetActive(false);
                    itsSettingCanvas.SetActive(true);
                    itsUiMode = 1;
                }
            }
            else if (Input.GetKeyDown("h")) {
                if (itsUiMode == 0) {
                    itsHelpCanvas.SetActive(true);
                    itsMouseTracker.SetAutoMode(false);
                    itsUiMode = 2;
                }
                else if (itsUiMode == 2) {
                    itsHelpCanvas.SetActive(false);
                    itsMouseTracker.SetAutoMode(true);
                    itsUiMode = 0;
                    }
                else if (itsUiMode == 1) {
                    itsSettingCanvas.SetActive(false);
                    itsHelpCanvas.SetActive(true);
                    itsUiMode = 2;
                    }
            }
            else if (!(Input.GetKeyDown("c") || Input.GetKeyDown("i"))) {
                if (itsUiMode == 0) {
                    if (Input.anyKeyDown && !itsMessageCanvas.activeSelf) {
                        itsMessageCanvas.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A saved name that matches an entry is selected without being saved again, and with no saved
    /// name entry 0 is selected and saved. A saved name matching no entry, or a null entry list,
    /// leaves the target at -1 and the file count at 0, so the absent sprite is shown.
    /// </summary>
    void InitializeTarget()
    {
        itsEntryNames = itsSlideFile.RefEntryName();
        if (itsEntryNames != null) {
            PlayerPrefs.DeleteKey("UserPrefs_EntryNme");
            string w_entryName = PlayerPrefs.GetString("UserPrefs_EntryName", "");
            if (0 < w_entryName.Length) {
                int w_index = -1;
                for (int i0 = 0; i0 < itsEntryNames.Length; ++i0){
                    if (w_entryName == itsEntryNames[i0]) {
                        w_index = i0;
                        break;
                    }
                }
                if (0 <= w_index) {
                    itsFileTarget = w_index;
                    SetupTarget();
                    return;
                }
            }
            else {
                print("default");
                ChangeTarget(0);
            }
        }
    }

    /// <summary>
    /// The index must lie within itsEntryNames; the name rather than the index is saved, so the
    /// choice still matches after entries are added or reordered.
    /// </summary>
    public void ChangeTarget(int theTarget)
    {
        itsFileTarget = theTarget;
        SetupTarget();
        PlayerPrefs.SetString("UserPrefs_EntryName", itsEntryNames[itsFileTarget]);
    }

    /// <summary>
    /// Resets the position in the table and rebuilds the shuffle for the new file count.
    /// </summary>
    void SetupTarget()
    {
        itsFileCount = itsSlideFile.SelectTarget(itsFileTarget);
        itsFileIndex = 0;
        MakeRandomTable();
    }

     void ShowTitle()
    {
        // The title takes slot 0, centred, and CloseTitle fades it after 10 s.
        GameObject i_object = Instantiate(itsSlideObject, itsTransform);
        i_object.name = "SlideObject_00";
        itsSlideArray[0] = i_object.GetComponent<SlideObjectController>();
        itsSlideArray[0].ShowSlide(itsTitleSprite, 0.0f, true);
        itsNextSlideIndex = 1;
        StartCoroutine("CloseTitle");
    }

    IEnumerator CloseTitle()
    {
        yield return new WaitForSeconds(10.0f);
        itsSlideArray[0].FadeSlide();
    }

    /// <summary>
    /// Steps all slides first, so only the new slide sits at depth 0. It then advances the file
    /// index and loads the image the shuffled table maps it to, falling back to the absent sprite
    /// when there are no files or loading fails.
    /// </summary>
    void ShowNext()
    {
        foreach (SlideObjectController theObject in itsSlideArray) {
            if (theObject != null) {
                theObject.StepSlide();
            }
        }

        if (itsSlideArray[itsNextSlideIndex] == null) {
            GameObject i_object = Instantiate(itsSlideObject, itsTransform);
            i_object.name = "SlideObject_" + itsNextSlideIndex.ToString("D2");
            itsSlideArray[itsNextSlideIndex] = i_object.GetComponent<SlideObjectController>();
        }

        NextRandomTable(itsFileIndex);
        SetNextFile();
        Sprite theWorkSprite = null;
        if (0 < itsFileCount) {
            theWorkSprite = itsSlideFile.GetSlide(itsRandomTable[itsFileIndex]);
        }
        itsSlideArray[itsNextSlideIndex].ShowSlide(theWorkSprite ?? itsAbsentSprite, 20.0f, false);
        itsNextSlideIndex = (itsNextSlideIndex < 99) ? itsNextSlideIndex + 1 : 0;
    }

    void SetNextFile()
    {
        if (0 < itsFileCount) {
            itsFileIndex = (itsFileIndex + 1) % itsFileCount;
        }
        else {
            itsFileIndex = 0;
        }
    }

    /// <summary>
    /// Builds the identity table; with more than 3 files, each position is swapped with a different
    /// random position, since Range(0,n-1) gives 0 to n-2 and the +1 skips i0 itself. With 1 to 3
    /// files the order stays 0,1,2.
    /// </summary>
    void MakeRandomTable()
    {
        if (0 < itsFileCount) {
            itsRandomTable = new int[itsFileCount];
            int i0;
            for (i0 = 0; i0 < itsFileCount; ++i0) {
                itsRandomTable[i0] = i0;
            }
            if (3 < itsFileCount) {
                int theExchangeID;
                int theBuffer;
                for (i0 = 0; i0 < itsFileCount; ++i0) {
                    theExchangeID = Random.Range(0, itsFileCount - 1);
                    if (i0 <= theExchangeID) {
                        theExchangeID += 1;
                    }
                    theBuffer = itsRandomTable[i0];
                    itsRandomTable[i0] = itsRandomTable[theExchangeID];
                    itsRandomTable[theExchangeID] = theBuffer;
                }
            }
        }
        else {
            itsRandomTable = null;
        }
    }

    /// <summary>
    /// Swaps the entry at the index just shown with one 1 to n/2-1 places before it, wrapping
    /// around; for 10 files, Range(0,5) gives 0 to 4, 0 means no swap, and 3 at index 7 swaps
    /// entries 7 and 4.
    /// </summary>
    void NextRandomTable(int theCurrentIndex)
    {
        if (3 < itsFileCount) {
            int theExchangeID = Random.Range(0, itsFileCount / 2);
            if (0 < theExchangeID) {
                int theOppositeIndex = (itsFileIndex + itsFileCount - theExchangeID) % itsFileCount;
                int theBuffer = itsRandomTable[theOppositeIndex];
                itsRandomTable[theOppositeIndex] = itsRandomTable[theCurrentIndex];
                itsRandomTable[theCurrentIndex] = theBuffer;
            }
        }
    }

    /// <summary>
    /// Out-of-range indexes are ignored; Start's wait loop reads the value on every poll, so a new
    /// interval applies to the wait already in progress.
    /// </summary>
    public void ChangeInterval(int theIndex)
    {
        if (0 <= theIndex && theIndex < itsIntervalTable.Length) {
            itsIntervalIndex = theIndex;
            itsIntervalValue = itsIntervalTable[itsIntervalIndex];
            PlayerPrefs.SetInt("UserPrefs_IntervalIndex", itsIntervalIndex);
        }
    }

    /// <summary>
    /// Hides all slides, restarts the fast run of 7 slides and restarts the count before sweeps
    /// resume.
    /// </summary>
    public void ClearSlide()
    {
        foreach (SlideObjectController theObject in itsSlideArray) {
            theObject?.ClearSlide();
        }
        itsStartupCount = 7;
        itsPresenceTestingCount = 0;
    }

    /// <summary>
    /// Lets a canvas that closes itself return the controller to mode 0 with mouse auto mode on.
    /// </summary>
    public void UiClosed()
    {
        itsMouseTracker.SetAutoMode(true);
        itsUiMode = 0;
    }

    public int RefFileTarget()
    {
        return itsFileTarget;
    }

    public string[] RefEntryName()
    {
        return itsEntryNames;
    }

    public int[] RefIntervalTable()
    {
        return itsIntervalTable; 
    }

    public int RefIntervalIndex()
    {
        return itsIntervalIndex; 
    }
}
