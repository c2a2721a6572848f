// The host's part of Unity's player, and no more: builds in code the scene that Unity would load,
// runs the stand-in's loop and takes the user's keys, mouse, picks and clicks from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static readonly List<GameObject> itsRoots = new List<GameObject>();
    static readonly Dictionary<string, Selectable> itsControls = new Dictionary<string, Selectable>();

    /// <summary>
    /// Builds the slide template and the scene, then reads commands from standard input one line at
    /// a time. The commands are wait SECONDS, mouse X Y, pick CONTROL INDEX, click CONTROL and
    /// show; any other first word is taken as a key held for one frame. The loop stops at end of
    /// input, or after a frame in which a script has called Application.Quit.
    /// </summary>
    static void Main()
    {
        // Three blank 64x64 backdrops; their names, backdrop0 to backdrop2, become the options of
        // the backdrop dropdown in Build.
        Sprite[] theBackdrops = { Blank("backdrop0", 64, 64), Blank("backdrop1", 64, 64), Blank("backdrop2", 64, 64) };
        // Made before LoadScene, so neither this object nor its components join the player loop:
        // it gets no Awake, Start or Update and Show never lists it. It is handed to
        // SlideShowController as itsSlideObject, and copies made from it with Object.Instantiate
        // after loading do run.
        GameObject theSlide = new GameObject("SlideObject");
        theSlide.AddComponent<SpriteRenderer>();
        theSlide.AddComponent<BoxCollider2D>();
        theSlide.AddComponent<SlideObjectController>();
        // While Build runs, AddComponent wakes nothing, so every field filled by Set is in place
        // before any Awake or OnEnable; afterwards the active objects wake in the order they were
        // made.
        Player.LoadScene(() => Build(theSlide, theBackdrops));

        string theLine;
        bool theRunning = true;
        while (theRunning && (theLine = Console.ReadLine()) != null) {
            // Splitting drops empty words, so a blank line yields no words and falls to case null.
            string[] theWords = theLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (theWords.FirstOrDefault()) {
                case null:
                    break;
                case "wait":
                    // Seconds become frames of 0.02 s, so wait 1 runs 50 frames; the result is
                    // false once a script has called Application.Quit, and that ends the loop.
                    theRunning = Player.Run(Number(theWords[1]));
                    break;
                case "mouse":
                    // Only stores the position; scripts see it on the next frame that a wait or a
                    // key runs.
                    Player.MoveMouse(Number(theWords[1]), Number(theWords[2]));
                    break;
                case "pick":
                    // The pick is ignored unless the named control exists, its canvas is open, it
                    // is interactable and it is a Dropdown; the index goes straight to value.
                    if (Usable(theWords[1]) is Dropdown theDropdown) {
                        theDropdown.value = int.Parse(theWords[2]);
                    }
                    break;
                // An unknown, hidden, locked or non-button control makes Usable or the cast give
                // null, and the click is dropped without any output.
                case "click":
                    (Usable(theWords[1]) as Button)?.onClick.Invoke();
                    break;
                case "show":
                    Show();
                    break;
                default:
                    // Any other first word is a key name held for one frame, compared as written:
                    // escape is the name that Input.GetKeyDown(KeyCode.Escape) looks for.
                    theRunning = Player.PressKey(theWords[0]);
                    break;
            }
        }
    }

    /// <summary>
    /// Makes the scene in code. Objects are made roots first, in the order Show prints them and
    /// Awake later runs, and Set fills the private fields the scene would have serialized. Objects
    /// made inactive here get no Awake until a script activates them.
    /// </summary>
    static void Build(GameObject theSlide, Sprite[] theBackdrops)
    {
        GameObject theCamera = Make("Camera", null, true);
        theCamera.AddComponent<Camera>();
        theCamera.AddComponent<CameraSetup>();

        GameObject theBackdrop = Make("Backdrop", null, true);
        theBackdrop.AddComponent<SpriteRenderer>().sprite = theBackdrops[0];
        BackdropManager theBackdropManager = theBackdrop.AddComponent<BackdropManager>();
        Set(theBackdropManager, "itsAlterSprite", theBackdrops);

        GameObject theShow = Make("SlideShow", null, true);
        SlideShowController theController = theShow.AddComponent<SlideShowController>();
        SlideFileAccess theFileAccess = theShow.AddComponent<SlideFileAccess>();
        theShow.AddComponent<MouseTracker>();

        GameObject theAlert = Make("AlertCanvas", null, true);
        theAlert.AddComponent<AlertManager>();
        // The alert panel starts hidden, so Show skips it and its text until the panel is
        // activated.
        Make("AlertText", Make("AlertPanel", theAlert, false), true).AddComponent<Text>();

        GameObject theMessage = Make("MessageCanvas", null, true);
        GameObject theMessagePanel = Make("MessagePanel", theMessage, true);
        theMessagePanel.transform.localPosition = new Vector3(0f, -320f, 0f);
        // The guide starts hidden with its four images, Guide0 to Guide3, beneath it;
        // itsGuideImages receives the guide object itself, not an array of the images.
        GameObject theGuide = Make("Guide", theMessagePanel, false);
        for (int i0 = 0; i0 < 4; ++i0) {
            Make("Guide" + i0, theGuide, true).AddComponent<Image>();
        }
        // Each Set call takes name and value pairs; the texture is blank at the size given.
        Set(theMessage.AddComponent<MessageManager>(), "itsTextField", theMessagePanel.AddComponent<Text>(), "itsGuideImages", theGuide, "itsGuideAlpha", new Texture2D(120, 64, TextureFormat.RGBA32, false));

        GameObject theClock = Make("Clock", null, true);
        ClockDisplay theClockDisplay = theClock.AddComponent<ClockDisplay>();
        GameObject theClockPanel = Make("ClockPanel", theClock, false);
        Image theClockBackdrop = Make("ClockBackdrop", theClockPanel, true).AddComponent<Image>();
        // The four digit images are made in order, so itsDigitImage[0] is Digit0.
        Image[] theDigits = Enumerable.Range(0, 4).Select(i0 => Make("Digit" + i0, theClockPanel, true).AddComponent<Image>()).ToArray();
        // Three digit colours and three half-transparent backdrop colours, as many as the backdrop
        // sprites made in Main.
        Set(theClockDisplay, "itsClockPanel", theClockPanel, "itsDigitImage", theDigits, "itsDigitAlpha", new Texture2D(128, 128, TextureFormat.RGBA32, false),
            "itsColonImage", Make("Colon", theClockPanel, true).AddComponent<Image>(), "itsBackdropImage", theClockBackdrop, "itsBackdrop", theBackdropManager,
            "itsDigitColor", new[] { new Color(1f, 1f, 1f, 1f), new Color(0f, 0f, 0f, 1f), new Color(1f, 0.9f, 0.6f, 1f) },
            "itsBackdropColor", new[] { new Color(0f, 0f, 0f, 0.5f), new Color(1f, 1f, 1f, 0.5f), new Color(0.2f, 0.1f, 0f, 0.5f) });

        GameObject theInfo = Make("Info", null, true);
        GameObject theInfoPanel = Make("InfoPanel", theInfo, false);
        theInfoPanel.transform.localPosition = new Vector3(0f, -280f, 0f);
        InfoManager theInfoManager = theInfo.AddComponent<InfoManager>();
        // Besides its own hidden panel, the info manager gets the message panel, which belongs to
        // the message canvas.
        Set(theInfoManager, "itsTextField", theInfoPanel.AddComponent<Text>(), "itsPanel", theInfoPanel, "itsMessage", theMessagePanel);

        // The settings canvas starts inactive. Until a script opens it, pick and click find its
        // controls unusable and SettingManager gets no Awake.
        GameObject theSetting = Make("SettingCanvas", null, false);
        SettingManager theSettingManager = theSetting.AddComponent<SettingManager>();
        // The command words target, interval and backdrop name these dropdowns for pick; only the
        // backdrop dropdown gets options here.
        Dropdown theTarget = Control<Dropdown>("target", theSetting);
        Dropdown theInterval = Control<Dropdown>("interval", theSetting);
        Dropdown theBackdropDropdown = Control<Dropdown>("backdrop", theSetting);
        theBackdropDropdown.AddOptions(theBackdrops.Select(theSprite => theSprite.name).ToList());
        // Hooked up as the scene's event wiring would be, so a pick or click reaches the managers
        // through these delegates.
        theTarget.onValueChanged.AddListener(theSettingManager.ChangeTargetDropdown);
        theInterval.onValueChanged.AddListener(theSettingManager.ChangeIntervalDropdown);
        theBackdropDropdown.onValueChanged.AddListener(theSettingManager.ChangeBackdropDropdown);
        Control<Button>("clear", theSetting).onClick.AddListener(theSettingManager.ClearSlide);
        Control<Button>("close", theSetting).onClick.AddListener(theSettingManager.CloseSetting);
        Set(theSettingManager, "itsMasterController", theController, "itsBackdropManager", theBackdropManager, "itsTargetDropdown", theTarget,
            "itsIntervalDropdown", theInterval, "itsBackdropDropdown", theBackdropDropdown, "itsClockDisplay", theClockDisplay);

        // Like the settings canvas, help starts hidden, and its page buttons become usable only
        // once it is opened.
        GameObject theHelp = Make("HelpCanvas", null, false);
        HelpManager theHelpManager = theHelp.AddComponent<HelpManager>();
        Button[] thePages = new Button[4];
        TextAsset[] theTexts = new TextAsset[4];
        for (int i0 = 0; i0 < 4; ++i0) {
            // A copy for each pass: without it the lambdas would capture the single loop variable,
            // and every button would pass 4.
            int theIndex = i0;
            thePages[i0] = Control<Button>("page" + i0, theHelp);
            thePages[i0].onClick.AddListener(() => theHelpManager.MovePage(theIndex));
            // Help pages are read at build time from Assets/Help under the program's base
            // directory; a missing page file throws and the scene does not load.
            theTexts[i0] = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Help", "page" + i0 + ".txt")));
        }
        Control<Button>("closehelp", theHelp).onClick.AddListener(theHelpManager.CloseHelp);
        Set(theHelpManager, "itsMasterController", theController, "itsHelpField", Make("HelpText", theHelp, true).AddComponent<Text>(), "itsPageButton", thePages, "itsHelpText", theTexts);

        // The controller is wired last, pointing at the canvases and managers made above and at
        // the slide template from Main; the title and absent sprites are blank, at 640x360 and
        // 320x240.
        Set(theController, "itsClockDisplay", theClockDisplay, "itsInfoManager", theInfoManager, "itsSettingCanvas", theSetting, "itsHelpCanvas", theHelp,
            "itsMessageCanvas", theMessage, "itsSlideObject", theSlide, "itsTitleSprite", Blank("title", 640, 360), "itsAbsentSprite", Blank("absent", 320, 240));
        Set(theFileAccess, "itsInfoManager", theInfoManager);
    }

    // Missing art: a blank placeholder of that size.
    static Sprite Blank(string theName, int theWidth, int theHeight)
    {
        Sprite theSprite = Sprite.Create(new Texture2D(theWidth, theHeight, TextureFormat.RGBA32, false), new Rect(0f, 0f, theWidth, theHeight), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect);
        // Named so that Show prints this name; an unnamed sprite would print as its rect, such as
        // 64x64@0,0.
        theSprite.name = theName;
        return theSprite;
    }

    /// <summary>
    /// Roots are kept for Show. A child keeps a zero local position under its parent, because
    /// worldPositionStays is false.
    /// </summary>
    static GameObject Make(string theName, GameObject theParent, bool theActive)
    {
        GameObject theObject = new GameObject(theName);
        if (theParent == null) {
            itsRoots.Add(theObject);
        }
        else {
            theObject.transform.SetParent(theParent.transform, false);
        }
        // Set after parenting so that the active state is judged under the parent; during Build
        // the player wakes nothing anyway, so an inactive object only waits to be activated.
        theObject.SetActive(theActive);
        return theObject;
    }

    /// <summary>
    /// The object is named after its command word and registered under it; a second control with
    /// the same word replaces the first in the lookup.
    /// </summary>
    static T Control<T>(string theCommand, GameObject theParent) where T : Selectable, new()
    {
        T theControl = Make(theCommand, theParent, true).AddComponent<T>();
        itsControls[theCommand] = theControl;
        return theControl;
    }

    // As Unity's loader fills [SerializeField] fields: pairs of field name and value.
    static void Set(object theTarget, params object[] theFields)
    {
        // Values go in pairs, name then value. Only non-public instance fields are looked up on
        // the target's own type, so a private field of a base class is not found; an unknown name
        // makes GetField return null, and the call then throws.
        for (int i0 = 0; i0 < theFields.Length; i0 += 2) {
            theTarget.GetType().GetField((string)theFields[i0], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(theTarget, theFields[i0 + 1]);
        }
    }

    // A control takes the user's pick or click only while its canvas is open and it is interactable.
    static Selectable Usable(string theCommand)
    {
        // A command word that names no control also gives null.
        return itsControls.TryGetValue(theCommand, out Selectable theControl) && theControl.gameObject.activeInHierarchy && theControl.interactable ? theControl : null;
    }

    static float Number(string theText)
    {
        // Invariant culture, so 0.5 reads the same on every machine whatever its locale.
        return float.Parse(theText, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Prints a snapshot: a show line with the game time, a line for each active object that has
    /// something to show, then whether the cursor is visible. Only objects reached from the roots
    /// made by Make are walked.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("show " + Format(Time.time));
        foreach (GameObject theRoot in itsRoots) {
            Show(theRoot, "");
        }
        Console.WriteLine("cursor " + (UnityEngine.Cursor.visible ? "visible" : "hidden"));
    }

    static void Show(GameObject theObject, string thePath)
    {
        // An inactive object hides its whole subtree, children included, so the printed tree is
        // the active hierarchy.
        if (!theObject.activeSelf) {
            return;
        }
        // Paths join names with slashes, as in MessageCanvas/MessagePanel.
        thePath += theObject.name;
        List<string> theParts = new List<string>();
        if (theObject.GetComponent<Text>() is Text theText && theText.enabled) {
            // Line breaks are escaped so that each object stays on one output line.
            theParts.Add("text \"" + theText.text.Replace("\n", "\\n") + "\"");
        }
        if (theObject.GetComponent<Image>() is Image theImage && theImage.enabled) {
            theParts.Add("image " + Format(theImage.sprite) + " " + Format(theImage.color));
        }
        if (theObject.GetComponent<SpriteRenderer>() is SpriteRenderer theRenderer && theRenderer.enabled) {
            Transform theTransform = theObject.transform;
            // Prints world position, z angle, x scale and alpha, for example sprite backdrop0 at
            // 0,0,0 angle 0 scale 1 alpha 1.
            theParts.Add("sprite " + Format(theRenderer.sprite) + " at " + Format(theTransform.position.x) + "," + Format(theTransform.position.y) + "," + Format(theTransform.position.z)
                + " angle " + Format(theTransform.eulerAngles.z) + " scale " + Format(theTransform.localScale.x) + " alpha " + Format(theRenderer.color.a));
        }
        // Dropdowns and buttons are listed whether or not they are enabled; locked marks a control
        // that is not interactable.
        if (theObject.GetComponent<Dropdown>() is Dropdown theDropdown) {
            theParts.Add("dropdown [" + string.Join("|", theDropdown.options.Select(theOption => theOption.text)) + "] value " + theDropdown.value + (theDropdown.interactable ? "" : " locked"));
        }
        if (theObject.GetComponent<Button>() is Button theButton) {
            theParts.Add("button" + (theButton.interactable ? "" : " locked"));
        }
        // An object with nothing to show prints no line, but its children are still visited.
        if (0 < theParts.Count) {
            Console.WriteLine(thePath + ": " + string.Join("; ", theParts));
        }
        foreach (Transform theChild in theObject.transform) {
            Show(theChild.gameObject, thePath + "/");
        }
    }

    static string Format(float theValue)
    {
        // Up to two decimals with no trailing zeros: 0.333 gives 0.33, 2 gives 2 and -320 gives
        // -320.
        return theValue.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string Format(Sprite theSprite)
    {
        // A missing sprite prints as none.
        if (theSprite == null) {
            return "none";
        }
        Rect theRect = theSprite.rect;
        return theSprite.name != "" ? theSprite.name : theRect.width + "x" + theRect.height + "@" + theRect.x + "," + theRect.y;
    }

    static string Format(Color theColor)
    {
        // For example, the third digit colour prints as rgba(1,0.9,0.6,1).
        return "rgba(" + string.Join(",", new[] { theColor.r, theColor.g, theColor.b, theColor.a }.Select(Format)) + ")";
    }
}
