/*
 * Fetches content ZIP archives over HTTP into the download directory, checks their header bytes
 * and unpacks them into a shared basic-data directory or a per-grade directory. A request
 * coroutine reports progress every frame and hands the response to a writer that saves the bytes
 * to disk. A per-set coroutine runs each of a set's zips through that path in turn. List builders
 * turn a server listing, grade numbers or word lists into sets and run them in sequence under one
 * running file index. The popup entry points feed these callbacks into one shared progress popup,
 * which they open and close.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using engcard;

public class DownloadManager : MonoBehaviour
{
    private static DownloadManager __instance;
    /// <summary>
    /// Lazily resolves the single component. An existing scene instance is reused if one is found;
    /// otherwise a new object named DownloadManager is created, and only that created one is marked
    /// to survive scene loads. The implicit bool test also treats a destroyed component as missing,
    /// so a replacement is found or made.
    /// </summary>
    public static DownloadManager instance
    {
        get
        {
            if (!__instance)
            {
                __instance = GameObject.FindObjectOfType<DownloadManager>();
                if (!__instance)
                {
                    var go = new GameObject();
                    go.name = "DownloadManager";
                    __instance = go.AddComponent<DownloadManager>();
                    DontDestroyOnLoad(__instance);
                }
            }
            return __instance;
        }
    }

    #region DLC download

    /// <summary>
    /// Prefix for every request. download_async and download both prepend it, so callers pass
    /// server-relative paths such as eng_sound/x.zip.
    /// </summary>
    static string BASE_URL
    {
        get
        {
            return Defines.DOWANLOAD_BASE_URL;
        }
    }
    /// <summary>
    /// The one popup that every progress handler updates. Each showCheckDlcPopup variant replaces
    /// it, and onTotalEnd or onDownloadError closes it and sets it to null, so a second concurrent
    /// check takes over the reference.
    /// </summary>
    ProgressPopup down_progress_popup;

    /// <summary>
    /// Fire-and-forget form of download: the coroutine is started here and not returned, so the
    /// caller learns of completion only through onResult, which runs after the file write attempt.
    /// </summary>
    public void download_async(String url, Action<float> onProgress, Action onResult)
    {
        StartCoroutine(postHttp(BASE_URL + url, null, onProgress, (WWW www) =>
        {
            onResponse(www, onResult);
        }));
    }

    IEnumerator postHttp(String url, WWWForm param, Action<float> onProgress, Action<WWW> onResponse = null)
    {
        if (! Defines.Build.RELEASE_MODE)
        {
            Debug.Log("try URL: " + url);
        }
        var www = param != null ? new WWW(url, param) : new WWW(url);

        using (www)
        {
            while (! www.isDone)
            {
                if (onProgress != null) onProgress(www.progress);
                yield return null;
            }
            if (onProgress != null) onProgress(1.0f);

            if (www.error != null)
            {
                Debug.Log("WWW Error: " + www.error);
                Debug.Log("WWW text: " + www.text);
            }
            if (! Defines.Build.RELEASE_MODE)
            {
                Debug.Log("www.size: " + www.size);
                Debug.Log("<response header>");
                foreach (var d in www.responseHeaders)
                {
                    Debug.Log(d.Key + ": " + d.Value);
                }
            }
            if (onResponse != null) onResponse(www);
        }
    }

    /// <summary>
    /// Saves the body under the last segment of the request URL, so eng_image/a.zip lands as a.zip
    /// in the download directory. An existing file of that name is replaced, because File.Create
    /// truncates it.
    /// </summary>
    void onResponse(WWW www, Action onResult)
    {
        var fileName = Path.GetFileName(www.url);
        var downPath = Defines.Path.DOWNLOAD + "/" + fileName;
        if (! Defines.Build.RELEASE_MODE)
        {
            Debug.Log("down path: " + downPath);
        }
        // A failed write is logged and leaves no file, and onResult still runs; the caller must
        // check the file itself.
        try
        {
            using (var stream = File.Create(downPath))
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(www.bytes);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            if (File.Exists(downPath)) File.Delete(downPath);
        }
        if (onResult != null) onResult();
    }

    /// <summary>
    /// Unzips with the constant password passed on below; download_content_set unpacks its archives
    /// through this form.
    /// </summary>
    public static void unzip_withDefPass(string src_path, string out_path)
    {
        unzip(src_path, out_path, "ZIP_PASSWORD_PLACEHOLDER");
    }
    /// <summary>
    /// Same as the three-argument form with the password left null.
    /// </summary>
    public static void unzip(string src_path, string out_path)
    {
        unzip(src_path, out_path, null);
    }
    public static void unzip(string src_path, string out_path, string passwod)
    {
        if (! Defines.Build.RELEASE_MODE)
        {
            Debug.Log("unzip: " + src_path);
            Debug.Log("to: " + out_path);
        }
        ZipUtil.Unzip(src_path, out_path, passwod);
    }

    //----
    public void checkDLC(
            int dlc_num,
            bool contain_basic,
            bool overwite,
            Action<int, int> onStartDownload, //total, current(1..)
            Action<int, int, float> onDownloadProgress, //total, current(1..), progress(0..1)
            Action<int, int> onEndDownload, //total, count
            Action onAllEndDownload,
            Action onError)
    {
        // Asks the server which content sets belong to dlc_num as of today, then runs the whole
        // download as a coroutine started from the response callback. The raw request is passed
        // along, and parsing and the fallback happen in checkAndDownloadDLCs.
        GameServerApi.getInstance().getDownloadInfo(dlc_num, DateTime.Today, (WWW www) =>
        {
            StartCoroutine(checkAndDownloadDLCs(www, dlc_num, contain_basic, overwite,
                                                onStartDownload, onDownloadProgress, onEndDownload, onAllEndDownload, onError));
        });
    }
    /// <summary>
    /// Builds the list of content sets and downloads them one by one. Server or fallback sets come
    /// first; when contain_basic is set, a grade-0 set and the basic-data sets follow. Every file
    /// is numbered from 1 to the total across the whole run for the progress callbacks.
    /// </summary>
    IEnumerator checkAndDownloadDLCs(
            WWW www,
            int dlc_num,
            bool contain_basic,
            bool overwite,
            Action<int, int> onStartDownload, //total, current(1..)
            Action<int, int, float> onDownloadProgress, //total, current(1..), progress(0..1)
            Action<int, int> onEndDownload, //total, count
            Action onAllEndDownload,
            Action onError)
    {
        yield return null;

        var dlc_list = new List<ContentInfo>();
        // A null response or a negative dlc_num skips both the listing and the fallback, leaving
        // only the basic sets, if any.
        if (www != null && dlc_num >= 0)
        {
            try
            {
                var result = new GameServerApi.Result(www);
                if (result != null && result.is_success)
                {
                    var lst = result.jsonNode.AsArray;
                    foreach (var node in lst)
                    {
                        var info = new ContentInfo();
                        info.loadFromJson(node);
                        dlc_list.Add(info);
                    }
                }
            }
            catch (Exception e)
            {
                // A parse failure discards any sets already read, so the fallback below replaces a
                // partial list rather than adding to it.
                Debug.LogWarning(e);
                dlc_list.Clear();
            }
            // Fallback when the server gave nothing usable. Names are built from the app prefix
            // and the number padded to three digits: dlc_num 5 gives prefix+csv005.zip and
            // prefix+img005.zip, plus prefix+snd005_ogg.zip on standalone builds or
            // prefix+snd005.zip otherwise.
            if (dlc_list.Count < 1)
            {
                var dlc_prefix = Defines.Build.APP_INFO.getDataZipPrefix();
                var zip1 = dlc_prefix + string.Format("csv{0:000}.zip", dlc_num);
                var zip2 = dlc_prefix + string.Format("img{0:000}.zip", dlc_num);
                string zip3;
                if (Defines.Environment.is_standalone)
                {
                    zip3 = dlc_prefix + string.Format("snd{0:000}_ogg.zip", dlc_num);
                }
                else
                {
                    zip3 = dlc_prefix + string.Format("snd{0:000}.zip", dlc_num);
                }
                var lvl_dic = new ContentInfo();
                lvl_dic.csv_zip = "eng_csv/" + zip1;
                lvl_dic.img_zip = "eng_image/" + zip2;
                lvl_dic.sound_zip = "eng_sound/" + zip3;
                lvl_dic.grade = dlc_num;
                dlc_list.Add(lvl_dic);
            }
        }
        // This loop runs before the basic sets are appended, so only the server and fallback sets
        // lose their csv zip; the basic sets added below keep theirs.
        foreach (var info in dlc_list)
        {
            // コンテンツ内にcsvは存在しない
            info.csv_zip = null;
        }

        if (contain_basic)
        {
            // Grade-0 set holding the bundled sound zip and the first image zip. It is not flagged
            // as basic data, so it unpacks into the grade-0 directory and its zips are deleted
            // afterwards.
            var dlc_tsp = new ContentInfo();
            dlc_tsp.sound_zip = "eng_sound/" + Defines.Path.BUNDLE_SOUND_ZIP;
            dlc_tsp.img_zip = "eng_image/eng_image_0001.zip";
            dlc_tsp.grade = 0;
            dlc_list.Add(dlc_tsp);
        }

        if (contain_basic)
        {
            //汎用・背景
            var info1 = new ContentInfo();
            info1.is_basic_data = true;
            info1.sound_zip = "eng_sound/" + Defines.Build.APP_INFO.getCharacterDataFilename();
            dlc_list.Add(info1);
            // Trial builds skip the three p_ packs. Packs 1 and 2 carry a csv zip, while pack 3
            // has only image and sound: i=3 gives eng_image/p_img003.zip and
            // eng_sound/p_snd003_ogg.zip.
            if (!Defines.Build.APP_INFO.isTrial())
            {
                for (var i = 1; i <= 3; i++)
                {
                    var info = new ContentInfo();
                    if (i <= 2) info.csv_zip = string.Format("eng_csv/p_csv{0:000}.zip", i);
                    info.img_zip = string.Format("eng_image/p_img{0:000}.zip", i);
                    info.sound_zip = string.Format("eng_sound/p_snd{0:000}_ogg.zip", i);
                    info.is_basic_data = true;
                    dlc_list.Add(info);
                }
            }

            var info_ndsa = new ContentInfo();
            info_ndsa.is_basic_data = true;
            info_ndsa.sound_zip = "eng_sound/no_doc_snd_all.zip";
            dlc_list.Add(info_ndsa);

            var info_pdic = new ContentInfo();
            info_pdic.is_basic_data = true;
            // As a csv zip of a basic set, this file is downloaded and kept but not unpacked. Only
            // the non-csv zips of basic sets go into the basic-data directory.
            info_pdic.csv_zip = "eng_csv/prn_csv.zip";
            if (Defines.Environment.is_standalone)
            {
                info_pdic.sound_zip = "eng_sound/prn_snd_ogg.zip";
            }
            else
            {
                info_pdic.sound_zip = "eng_sound/prn_snd.zip";
            }
            dlc_list.Add(info_pdic);
        }

        // total_cnt is the sum of each set's getCount and is reported as the total. The running
        // index stays consistent only while getCount equals the number of non-empty zips that
        // download_content_set walks.
        int total_cnt = 0;
        foreach (var content_info in dlc_list)
        {
            total_cnt += content_info.getCount();
        }
        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log("total dlc count: " + total_cnt);
        }

        var is_down_error = false;

        // cnt is the global index of the current set's first file. The callbacks map the set-local
        // count cnt2, which starts at 1, to cnt + cnt2 - 1: if the first set has 2 files, the
        // second set's first file is reported as 3. cnt advances only after the set's coroutine
        // has finished, so the lambdas see that set's starting value.
        var cnt = 1;
        foreach (var content_info in dlc_list)
        {
            yield return StartCoroutine(download_content_set(
                content_info, overwite,
                (int cnt2) => //onStartDownload
                {
                    onStartDownload(total_cnt, cnt + cnt2 - 1);
                },
                (int cnt2, float p) => //onDownloadProgress
                {
                    onDownloadProgress(total_cnt, cnt + cnt2 - 1, p);
                },
                (int cnt2) => //onEndDownload
                {
                    onEndDownload(total_cnt, cnt + cnt2 - 1);
                },
                () => //onError
                {
                    is_down_error = true;
                    if (onError != null)
                    {
                        onError();
                    }
                }
            ));
            // The loop stops at the first failed set only when a handler exists. Without one,
            // errors are ignored, every set is tried, and onAllEndDownload still runs below.
            if (is_down_error && onError != null)
            {
                break;
            }
            cnt += content_info.getCount();
        }

        if (! is_down_error || onError == null)
        {
            onAllEndDownload();
        }
    }
    /// <summary>
    /// Same download loop as above, but for explicit grade numbers, with no server lookup and no
    /// basic sets. Grades below 1 are dropped, and each set gets only image and sound zips named as
    /// in the fallback: grade 12 gives prefix+img012.zip.
    /// </summary>
    IEnumerator checkAndDownloadDLCs(
            int[] dlc_nums,
            bool overwite,
            Action<int, int> onStartDownload, //total, current(1..)
            Action<int, int, float> onDownloadProgress, //total, current(1..), progress(0..1)
            Action<int, int> onEndDownload, //total, count
            Action onAllEndDownload,
            Action onError)
    {
        yield return null;

        List<ContentInfo> dlc_list = new List<ContentInfo>();
        foreach (var grade in dlc_nums)
        {
            if (grade < 1)
            {
                continue;
            }

            var dlc_prefix = Defines.Build.APP_INFO.getDataZipPrefix();
            var zip1 = dlc_prefix + string.Format("csv{0:000}.zip", grade);
            var zip2 = dlc_prefix + string.Format("img{0:000}.zip", grade);
            string zip3 = dlc_prefix;
            if (Defines.Environment.is_standalone)
            {
                zip3 += string.Format("snd{0:000}_ogg.zip", grade);
            }
            else
            {
                zip3 += string.Format("snd{0:000}.zip", grade);
            }
            var lvl_dic = new ContentInfo();
            lvl_dic.csv_zip = null;
            lvl_dic.img_zip = "eng_image/" + zip2;
            lvl_dic.sound_zip = "eng_sound/" + zip3;
            lvl_dic.grade = grade;
            dlc_list.Add(lvl_dic);
        }

        int total_cnt = 0;
        foreach (var content_info in dlc_list)
        {
            total_cnt += content_info.getCount();
        }
        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log("total dlc count: " + total_cnt);
        }

        var is_down_error = false;

        var cnt = 1;
        foreach (var content_info in dlc_list)
        {
            yield return StartCoroutine(download_content_set(
                content_info, overwite,
                (int cnt2) => //onStartDownload
                {
                    onStartDownload(total_cnt, cnt + cnt2 - 1);
                },
                (int cnt2, float p) => //onDownloadProgress
                {
                    onDownloadProgress(total_cnt, cnt + cnt2 - 1, p);
                },
                (int cnt2) => //onEndDownload
                {
                    onEndDownload(total_cnt, cnt + cnt2 - 1);
                },
                () => //onError
                {
                    is_down_error = true;
                    if (onError != null)
                    {
                        onError();
                    }
                }
            ));
            if (is_down_error && onError != null)
            {
                break;
            }
            cnt += content_info.getCount();
        }

        if (! is_down_error || onError == null)
        {
            onAllEndDownload();
        }
    }

    /// <summary>
    /// Reads the first four bytes of the file and tests them. Opening in Open mode throws if the
    /// file is missing, so callers test File.Exists first.
    /// </summary>
    bool checkValidZip(String zip_path)
    {
        System.IO.FileStream fs = new System.IO.FileStream(zip_path, System.IO.FileMode.Open);
        byte[] buffer = new Byte[4];

        fs.Read(buffer, 0, 4);
        fs.Close();

        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log(String.Format("CHECK ZIP => {0:X2}:{1:X2}:{2:X2}:{3:X2}", buffer[0], buffer[1], buffer[2], buffer[3]));
        }
        return checkValidZip(buffer);
    }
    /// <summary>
    /// True only for the four bytes that start a ZIP local file header; the array must hold at
    /// least four bytes.
    /// </summary>
    bool checkValidZip(byte[] header)
    {
        return header[0] == 0x50 && header[1] == 0x4B && header[2] == 0x03 && header[3] == 0x04;
    }

    /// <summary>
    /// Downloads a set's csv, sound and image zips in that order, skipping null or empty names. cnt
    /// counts only the files actually attempted, so a set with just sound and image reports 1 and
    /// 2. Basic-data zips other than the csv go into the basic-data directory and are kept; other
    /// zips go into the grade directory and are deleted afterwards.
    /// </summary>
    public IEnumerator download_content_set(
            ContentInfo info,
            bool overwite,
            Action<int> onStartDownload,
            Action<int, float> onDownloadProgress,
            Action<int> onEndDownload,
            Action onError)
    {
        yield return null;

        var cnt = 0;
        var grade = info.grade;
        var down_list = new string[] { info.csv_zip, info.sound_zip, info.img_zip };
        foreach (var file in down_list)
        {
            if (string.IsNullOrEmpty(file))
            {
                continue;
            }
            cnt++;
            if (onStartDownload != null) onStartDownload(cnt);
            yield return null;
            var out_name = Path.GetFileName("/" + file);
            var out_path = Defines.Path.DOWNLOAD + out_name;
            if (! Defines.Build.RELEASE_MODE)
            {
                Debug.Log("out_path: " + out_path);
            }
            // An existing file counts only if it starts with a ZIP header. With overwite false, a
            // valid file is reported as ended without being downloaded, while a missing or broken
            // file is fetched again.
            var is_exists = System.IO.File.Exists(out_path);
            if (is_exists)
            {
                is_exists = checkValidZip(out_path);
            }
            if (! overwite && is_exists)
            {
                if (onEndDownload != null) onEndDownload(cnt);
                continue;
            }
            // The result callback sets this before the inner coroutine finishes, so the check
            // after the yield sees this file's outcome.
            var is_valid_zip = true;
            yield return StartCoroutine(download(
                                            file,
                                            (float p) =>
            {
                if (onDownloadProgress != null) onDownloadProgress(cnt, p);
            },
            () =>
            {
                // Rebuilt from the same name, so it matches out_path.
                var out_name2 = Path.GetFileName("/" + file);
                var out_path2 = Defines.Path.DOWNLOAD + out_name2;
                is_valid_zip = File.Exists(out_path2) && checkValidZip(out_path2);

                if ((! is_valid_zip) && onError != null)
                {
                    onError();
                }
                else if (info.is_basic_data && ! file.Equals(info.csv_zip))
                {
                    unzip_withDefPass(out_path2, Defines.Path.BASIC_DATA);
                }
                else if (! info.is_basic_data)
                {
                    var to_dir = Defines.Path.getTrDataPath(grade);
                    unzip_withDefPass(out_path2, to_dir);
                }
                // Non-basic zips are removed after the unpack step, so only basic-data zips stay
                // in the download directory.
                if (! info.is_basic_data)
                {
                    File.Delete(out_path2);
                }

                // onEndDownload fires for a valid file, or for any file when no error handler was
                // given.
                if (is_valid_zip || onError == null)
                {
                    if (onEndDownload != null) onEndDownload(cnt);
                }
            }
                                        ));
            // A bad file ends the set only when onError exists; onError has already run inside the
            // callback.
            if ((! is_valid_zip) && onError != null)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Yieldable form of download_async: the caller's coroutine resumes after the file has been
    /// written and onResult has run.
    /// </summary>
    public IEnumerator download(String url, Action<float> onProgress, Action onResult)
    {
        yield return StartCoroutine(postHttp(BASE_URL + url, null, onProgress, (WWW www) =>
        {
            onResponse(www, onResult);
        }));
    }

    /// <summary>
    /// ランク別のコンテンツをダウンロード
    /// </summary>
    public void downloadEngRankContents(int rank, Action onDownloaded, Action onError)
    {
        downloadEngRankContents(rank, true, onDownloaded, onError);
    }
    /// <summary>
    /// Checks the download directory for the rank's three zips, named as in the fallback of
    /// checkAndDownloadDLCs, and downloads the whole set without overwriting if any one is missing.
    /// When all exist, onDownloaded runs at once. Otherwise it runs only when the third file ends,
    /// because all three names are set and cnt reaches 3 on the last one. With onError given, a
    /// failure stops the set and onDownloaded never runs.
    /// </summary>
    public void downloadEngRankContents(int rank, bool down_with_img, Action onDownloaded, Action onError)
    {
        var dlc_prefix = Defines.Build.APP_INFO.getDataZipPrefix();
        var grade = UserData.instance.getDlcNumByRank(rank);

        var zip1 = string.Format(dlc_prefix + "csv{0:000}.zip", grade); //csv{0:000}
        var zip2 = string.Format(dlc_prefix + "img{0:000}.zip", grade); //img{0:000}
        string zip3;
        if (Defines.Environment.is_standalone)
        {
            zip3 = string.Format(dlc_prefix + "snd{0:000}_ogg.zip", grade); //snd{0:000}
        }
        else
        {
            zip3 = string.Format(dlc_prefix + "snd{0:000}.zip", grade); //snd{0:000}
        }

        var content_exists = true;
        var check_files_name = new string[] { zip1, zip2, zip3 };
        foreach (var f in check_files_name)
        {
            var down_zip = Defines.Path.DOWNLOAD + f;
            if (! System.IO.File.Exists(down_zip))
            {
                content_exists = false;
                break;
            }
        }

        if (! content_exists)
        {
            //要ダウンロード
            var content_info = new ContentInfo();
            content_info.csv_zip = "eng_csv/" + zip1;
            content_info.img_zip = "eng_image/" + zip2;
            content_info.sound_zip = "eng_sound/" + zip3;
            content_info.grade = grade;

            StartCoroutine(instance.download_content_set(content_info, false, null, null, (int cnt) =>
            {
                if (cnt >= 3)
                {
                    onDownloaded();
                }
            }, onError));
        }
        else
        {
            onDownloaded();
        }
    }

    /// <summary>
    /// Directory.Delete without recursion throws IOException on a non-empty directory; such a
    /// failure is only logged here.
    /// </summary>
    void emptyTrDlcDir(int grade)
    {
        if (Directory.Exists(Defines.Path.getTrDataPath(grade)))
        {
            try
            {
                Directory.Delete(Defines.Path.getTrDataPath(grade));
            }
            catch (System.IO.IOException e)
            {
                Debug.Log(e);
            }
        }
    }

    /// <summary>
    /// Opens the progress popup and runs checkDLC with handlers that feed it. The caller's onError
    /// is wrapped so that the popup closes before it runs. With no onError, no handler is passed,
    /// so failed files do not stop the run, and completion closes the popup and calls onComplete.
    /// </summary>
    public void showCheckDlcPopup(int dlc_num, bool contain_basic, bool overwite = false, Action onComplete = null, Action onError = null)
    {
        down_progress_popup = ProgressPopup.popup();
        Action down_error_handler = null;
        if (onError != null)
        {
            down_error_handler = () => { onDownloadError(onError); };
        }
        Debug.Log("check content updates...");
        instance.checkDLC(dlc_num, contain_basic, overwite,
                          (int total, int curr) => { onDownloadStart(total, curr, StringsRes.get("FMT_DOWN_PROGRESS")); },
                          onDownloadProgress,
                          onDownloadEnd,
                          () => { onTotalEnd(onComplete); },
                          down_error_handler
                         );
    }

    /// <summary>
    /// Same as showCheckDlcPopup, but for explicit grades, without the server lookup or the basic
    /// sets.
    /// </summary>
    public void showCheckDlcPopup2(int[] dlc_nums, bool overwite = false, Action onComplete = null, Action onError = null)
    {
        down_progress_popup = ProgressPopup.popup();
        Action down_error_handler = null;
        if (onError != null)
        {
            down_error_handler = () => { onDownloadError(onError); };
        }
        StartCoroutine(checkAndDownloadDLCs(
                           dlc_nums, overwite,
                           (int total, int curr) => { onDownloadStart(total, curr, StringsRes.get("FMT_DOWN_PROGRESS")); },
                           onDownloadProgress,
                           onDownloadEnd,
                           () => { onTotalEnd(onComplete); },
                           down_error_handler
                       ));
    }

    /// <summary>
    /// Joins every digit in order: a12b3.png gives 123. Null, empty or digit-free names give an
    /// empty string.
    /// </summary>
    private string extractNumber(string filename)
    {
        var result = string.Empty;
        if (! string.IsNullOrEmpty(filename))
        {
            //filename中の数値のみ抽出
            foreach (var c in filename)
            {
                if (c >= '0' && c <= '9')
                {
                    result += c;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// wordのリストからDLC(zipファイル)をダウンロード
    /// 同名のファイルが存在する場合はダウンロードは行わない
    /// </summary>
    /// <param name="contentList">Content list.</param>
    /// <param name="onComplete">On complete.</param>
    /// <param name="onError">On error.</param>
    public void showCheckDlcPopup3(List<EngTestData.Q> contentList, Action onComplete = null, Action onError = null)
    {
        // A grade below 1 is filled in from the word's level, which changes the caller's objects.
        // Each grade whose files are not all present is collected once, and the collected grades
        // are downloaded with overwrite on. An empty list still opens the popup, which then closes
        // and calls onComplete.
        var dlcList = new List<int>();
        foreach (var word in contentList)
        {
            if (word.grade < 1)
            {
                word.grade = UserData.instance.getDlcNumByLevel(word.level);
            }
            if (! checkExistContent(word.grade, word.image, word.snd_eng, word.snd_name))
            {
                if (! dlcList.Contains(word.grade))
                {
                    dlcList.Add(word.grade);
                }
            }
        }
        showCheckDlcPopup2(dlcList.ToArray(), true, onComplete, onError);
    }
    /// <summary>
    /// word(MemorizationData)のリストからDLC(zipファイル)をダウンロード
    /// 同名のファイルが存在する場合はダウンロードは行わない
    /// </summary>
    /// <param name="contentList">Content list.</param>
    /// <param name="onComplete">On complete.</param>
    /// <param name="onError">On error.</param>
    public void showCheckDlcPopup3(List<WordData> contentList, Action onComplete = null, Action onError = null)
    {
        // Same as the overload above, but takes the image and sound names from WordData fields.
        var dlcList = new List<int>();
        foreach (var word in contentList)
        {
            if (word.grade < 1)
            {
                word.grade = UserData.instance.getDlcNumByLevel(word.level);
            }
            if (! checkExistContent(word.grade, word.img_name, word.snd_en, word.snd_jp))
            {
                if (! dlcList.Contains(word.grade))
                {
                    dlcList.Add(word.grade);
                }
            }
        }
        showCheckDlcPopup2(dlcList.ToArray(), true, onComplete, onError);
    }

    //指定された名前のファイルが存在するかチェックする
    //ファイル名には英単語は全く同じの場合、存在しているかを判断する
    private bool checkExistContent(int dlc_num, string image_filename, string sound_en_filename, string sound_jp_filename)
    {
        //dlcディレクトリ取得
        var dlc_dir = Defines.Path.getTrDataPath(dlc_num);
        // A missing grade directory counts as content not present.
        if (! System.IO.Directory.Exists(dlc_dir))
        {
            return false;
        }
        //ファイルList取得
        var files = System.IO.Directory.GetFiles(dlc_dir);
        // Sounds match by exact file name. The image matches any other file whose digits equal
        // those of image_filename, so w0123.png matches img0123.jpg. If image_filename has no
        // digits, any file that is not one of the two sounds counts as the image.
        var img_num = extractNumber(image_filename);
        var f_img = false;
        var f_snd_eng = false;
        var f_snd_jp = false;
        foreach (var f in files)
        {
            var fname = System.IO.Path.GetFileName(f);
            if (fname.Equals(sound_en_filename))
            {
                f_snd_eng = true;
                continue;
            }
            if (fname.Equals(sound_jp_filename))
            {
                f_snd_jp = true;
                continue;
            }
            var file_num = extractNumber(fname);
            if (string.IsNullOrEmpty(img_num) || file_num.Equals(img_num))
            {
                f_img = true;
            }
            // The early exit is tested only after a non-sound file; a match completed by a sound
            // file is caught by the return after the loop.
            if (f_img && f_snd_eng && f_snd_jp)
            {
                return true;
            }
        }
        return (f_img && f_snd_eng && f_snd_jp);
    }

    /// <summary>
    /// Closes the popup and clears the shared reference before calling the caller's handler, so a
    /// popup opened by that handler is not cleared.
    /// </summary>
    private void onDownloadError(Action onError = null)
    {
        if (down_progress_popup)
        {
            down_progress_popup.close();
        }
        down_progress_popup = null;
        if (onError != null)
        {
            onError();
        }
    }
    private void onDownloadStart(int total, int current, string progress_format)
    {
        if (down_progress_popup)
        {
            down_progress_popup.updateProgress(total, current, progress_format);
        }
    }
    /// <summary>
    /// Fills the bar when a file ends, including files skipped because they were already present.
    /// </summary>
    private void onDownloadEnd(int total, int current)
    {
        if (down_progress_popup)
        {
            down_progress_popup.progress = 1.0f;
        }
    }
    /// <summary>
    /// Runs after every set has finished: closes the popup, clears the reference, then calls
    /// onComplete.
    /// </summary>
    private void onTotalEnd(Action onComplete)
    {
        if (down_progress_popup)
        {
            down_progress_popup.close();
        }
        down_progress_popup = null;
        if (onComplete != null)
        {
            onComplete();
        }
    }
    private void onDownloadProgress(int total, int current, float progress)
    {
        if (down_progress_popup)
        {
            down_progress_popup.progress = progress;
        }
    }

    #endregion
}
