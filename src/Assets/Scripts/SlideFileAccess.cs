/*
 * At Awake it looks for a fixed subfolder of the user's Pictures folder and records that folder's
 * immediate subfolders as selectable entries; if the folder is missing, it creates it and raises
 * an alert. SelectTarget walks one entry recursively, gathers JPEG and PNG paths into a set,
 * stores them, and reports the count and the elapsed time to InfoManager. GetSlide then loads one
 * stored path by index into a Sprite. Slide paths and the slide count come only from SelectTarget,
 * so SelectTarget must run before GetSlide.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class SlideFileAccess : MonoBehaviour
{
    [SerializeField] InfoManager itsInfoManager;

    int itsTargetIndex = -1;

    string itsMasterPath;
    /// <summary>
    /// 0 means the folder is missing and could not be created, 1 means it exists or was just
    /// created but lists no entries, and 2 means entries were listed; RefEntryName returns names
    /// only in state 2.
    /// </summary>
    int itsMasterDirectoryStatus;
    string[] itsEntryPath;
    string[] itsEntryName;
    int itsEntryCount;

    string itsTargetPath;
    string[] itsSlidePath;
    int itsSlideCount;
    
    readonly Vector2 itsSpritePivot = new Vector2(0.5f, 0.5f);

    void Awake()
    {
        itsMasterPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        itsMasterPath = Path.Combine(itsMasterPath, "貼り雑ぜ用");
        if (Directory.Exists(itsMasterPath)) {
            try {
                itsEntryPath = Directory.GetDirectories(itsMasterPath);
            }
            catch(Exception) {
                itsEntryPath = null;
            }
            if (itsEntryPath != null) {
                itsEntryCount = itsEntryPath.Length;
                if (0 < itsEntryCount) {
                    itsMasterDirectoryStatus = 2;
                    itsEntryName = new string[itsEntryCount];
                    for (int i0 = 0; i0 < itsEntryCount; ++i0) {
                        // Normalize applies form C, so names read in a decomposed Unicode form
                        // still compare equal as strings to the same names saved earlier.
                        itsEntryName[i0] = Path.GetFileNameWithoutExtension(itsEntryPath[i0]).Normalize();
                    }
                }
                else {
                    itsMasterDirectoryStatus = 1;
                    AlertManager.ShowAlert("「貼り雑ぜ用」フォルダが空です。");
                }
            }
            else {
                itsMasterDirectoryStatus = 1;
                AlertManager.ShowAlert("「貼り雑ぜ用」フォルダを読めません。");
            }
        }
        else {
            itsEntryPath = null;
            itsMasterDirectoryStatus = 1;
            try {
                Directory.CreateDirectory(itsMasterPath);
            }
            catch(Exception) {
                // A failed creation drops the status to 0; in either case the entry list stays
                // null and the alert reports the result.
                itsMasterDirectoryStatus = 0;
            }
            AlertManager.ShowAlert(itsMasterDirectoryStatus == 0 ? "「貼り雑ぜ用」フォルダを作れません。" : "「貼り雑ぜ用」フォルダを作りました。");
           }
    }

    public string[] RefEntryName()
    {
        return itsMasterDirectoryStatus == 2 ? itsEntryName : null;
    }

    /// <summary>
    /// An out-of-range index leaves the count at 0 but still reports to InfoManager; itsSlidePath
    /// is reassigned only when files were found.
    /// </summary>
    public int SelectTarget(int theSelectIndex)
    {
        float startTime = Time.realtimeSinceStartup;
        itsSlideCount = 0;
        if (0 <= theSelectIndex && theSelectIndex < itsEntryCount) {
            // The set drops duplicate paths, and CopyTo follows the set's enumeration order, which
            // is not sorted.
            HashSet<string> fileSet = new HashSet<string>();
            itsTargetIndex = theSelectIndex;
            itsTargetPath = itsEntryPath[itsTargetIndex];
            SelectTargetSub(itsTargetPath, fileSet, 0);
            itsSlideCount = fileSet.Count;
            if (0 < itsSlideCount) {
                itsSlidePath = new string[itsSlideCount];
                fileSet.CopyTo(itsSlidePath); 
            }
        }
        itsInfoManager.SetSlideCount(itsSlideCount, Time.realtimeSinceStartup - startTime);
        return itsSlideCount;
    }

    /// <summary>
    /// Depth starts at 0, and subfolders are entered only while depth is below 9, so files are
    /// gathered from the entry plus up to nine nested levels; a folder whose listing throws is
    /// skipped.
    /// </summary>
    void SelectTargetSub(string theDirectory, HashSet<string> theFileSet, int theDepth)
    {
        string[] theFile;
        try {
            theFile = Directory.GetFiles(theDirectory);
        }
        catch(Exception) {
            theFile = null;
        }
        if (theFile != null) {
            int theFileCount = theFile.Length;
            if (0 < theFileCount) {
                for (int i0 = 0; i0 < theFileCount; ++i0) {
                    // The comparison is case-insensitive, so .JPG and .Png also qualify.
                    string ext = Path.GetExtension(theFile[i0]).ToLowerInvariant();
                    if (ext == ".jpg" || ext == ".jpeg" || ext == ".png") {
                        theFileSet.Add(theFile[i0]);
                    }
                }
            }
        }
        if (theDepth < 9) {
            string[] theDirectoryList;
            try {
                theDirectoryList = Directory.GetDirectories(theDirectory);
            }
            catch(Exception) {
                theDirectoryList = null;
            }
            if (theDirectoryList != null) {
                int theSubCount = theDirectoryList.Length;
                if (0 < theSubCount) {
                    for (int i1 = 0; i1 < theSubCount; ++i1) {
                        SelectTargetSub(theDirectoryList[i1], theFileSet, theDepth + 1);
                    }
                }
            }
        }
    }

    public int RefSlideCount()
    {
        return itsSlideCount;
    }

    /// <summary>
    /// Reads the whole file and decodes it with LoadImage, which replaces the 4x4 placeholder size;
    /// a read failure or an image under 32 pixels on either side gives null, and the show
    /// controller then uses its fallback sprite.
    /// </summary>
    public Sprite GetSlide(int theIndex)
    {
        Sprite theSprite = null;
        if (0 <= theIndex && theIndex < itsSlideCount) {
            byte[] i_file;
            try {
                i_file = File.ReadAllBytes(itsSlidePath[theIndex]);
            }
            catch(Exception) {
                i_file = null;
            }
            if (i_file != null) {
                Texture2D i_texture2d = new Texture2D(4, 4, TextureFormat.DXT5, false);
                i_texture2d.LoadImage(i_file);
                if (32 <= i_texture2d.width && 32 <= i_texture2d.height) {
                    Rect i_rect = new Rect(0f, 0f, i_texture2d.width, i_texture2d.height);
                    // 100 pixels per unit with a centred pivot, so one world unit spans 100 image
                    // pixels.
                    theSprite = Sprite.Create(i_texture2d, i_rect, itsSpritePivot, 100f, 0, SpriteMeshType.FullRect);
                }
            }
        }
        // The file name is reported even when no sprite was made.
        itsInfoManager.SetFileName(Path.GetFileNameWithoutExtension(itsSlidePath[theIndex]).Normalize());
        return theSprite;
    }
}
