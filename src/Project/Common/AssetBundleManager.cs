/*
 * Keeps one component that fetches a bundle list, downloads the listed bundles into the local
 * cache, and hands out loaded bundles by name. Initialize starts CoInitialize, which empties the
 * static isDict, fetches the list bundle, parses its list.json into isAssetBundleInfoList, loads
 * the terms text and sets isStatus. DownloadAll calls onFailed and GetAssetBundle returns null
 * until isStatus is Success. Every error popup raised here sends the player back to the Boot scene
 * on OK. Loaded bundles stay in isDict until UnloadAssetBundle or ClearAssetBundle releases them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Project.Common
{
	public class AssetBundleManager : MonoBehaviour
	{
		#region constant
		/// <summary>
		/// Shown by ErrorFailed404 for a 404 response in both connection modes; its five lines are
		/// joined with Environment.NewLine.
		/// </summary>
		private readonly string errorMessage404 = "コンテンツデータが正しくダウンロードできませんでした。" + System.Environment.NewLine +
					"しばらく経ってから、ダウンロードを実施してください。" + System.Environment.NewLine +
					"ダウンロード後、コンテンツがプレイできない場合は、" + System.Environment.NewLine +
					"アプリ内のデータが破損している可能性があります。" + System.Environment.NewLine +
					"タイトル画面のサポート > データ修復に関して からデータ修復をお試しください。";
		#endregion
		#region enum
		/// <summary>
		/// Set to init by Initialize, then to Success or Fail by the list download callbacks; non
		/// is only the default value before Initialize runs.
		/// </summary>
		public enum Status
		{
			non,
			init,
			Success,
			Fail,
		}

		/// <summary>
		/// Reason passed to DownloadAll's onFailed: Save when a pack cannot be opened or a cache
		/// write fails, Failed for download errors, timeouts and failed preconditions.
		/// </summary>
		public enum Error
		{
			non,
			Save,
			Failed,
			TimeOut,
		}

		// 規約の再送信サーバー設定（AssetBundleInfoList.termReServer）
		public enum TermReServerType
		{
			REServerON = 1,
		}
		#endregion
		#region static
		private static AssetBundleManager instance = null;
		/// <summary>
		/// Looks for an existing component in the scene first; a new one is added to PlayData's
		/// GameObject only while the application is playing, so outside play mode with none in the
		/// scene this returns null.
		/// </summary>
		public static AssetBundleManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;

					if (instance == null && Application.isPlaying)
					{
						instance = PlayData.Instance.gameObject.AddComponent<AssetBundleManager>();
					}
				}

				return instance;
			}
		}
		#endregion
		#region class
		/// <summary>
		/// Pairs a loaded bundle with how many times GetAssetBundle has handed it out; a new entry
		/// starts at 1 because its creation is the first request.
		/// </summary>
		private class Data
		{
			public AssetBundle assetBundle;
			public int refCount = 1;

			public Data(AssetBundle assetBundle)
			{
				this.assetBundle = assetBundle;
			}
		}

		#endregion
		#region member

		public Status isStatus;
		public AssetBundleInfoList isAssetBundleInfoList;

		/// <summary>
		/// Static, so all instances share one table of loaded bundles; keys are the lower-cased
		/// names used by GetAssetBundle and UnloadAssetBundle.
		/// </summary>
		private static Dictionary<string, Data> isDict = new Dictionary<string, Data>();
		#endregion
		#region main
		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// The list is reset and the status set before the coroutine starts, so callers polling
			// isStatus see init rather than a result left from an earlier run.
			isAssetBundleInfoList = null;
			isStatus = Status.init;

			StartCoroutine(CoInitialize());
		}
		#endregion
		#region Initialize
		private IEnumerator CoInitialize()
		{
			// Releasing everything first also frees the list bundle from a previous run, because
			// that bundle is never added to isDict and is only released by UnloadAllAssetBundles.
			ClearAssetBundle();

			var packname = "lspack_0";

			// Four callbacks follow: success, failure, timeout, and a progress callback left empty
			// here; the failure and timeout callbacks both show a popup and set Fail.
			yield return AssetBundleCacheManager.Instance.Download(FileUtil.GetAssetBundleURLVer() + "/List/" + FileUtil.GetAssetBundlePlatform(), packname,
				(UnityWebRequest www) =>
				{
					var lbyte = www.downloadHandler.data;

					// An empty body, an unreadable bundle or a missing list.json each set Fail;
					// the first two return before the terms step, while a missing list.json still
					// falls through to it.
					if (lbyte.Length == 0)
					{
						isStatus = Status.Fail;
						return;
					}

					var bundle = AssetBundle.LoadFromMemory(lbyte);
					if (bundle == null)
					{
						isStatus = Status.Fail;
						return;
					}

					var lsAsset = bundle.LoadAsset<TextAsset>(  "list.json");
					if (lsAsset == null)
					{
						isStatus = Status.Fail;
					}
					else
					{
						Debug.Log("testAsset : " + lsAsset);
						Debug.Log("www.assetBundle : " + bundle);
						Debug.Log( (FileUtil.GetAssetBundleURLBase(false) + "/" + FileUtil.GetAssetBundlePlatform()));
						// init runs before Success is published, so code waiting on isStatus sees
						// a list that is already prepared.
						isAssetBundleInfoList = JsonUtility.FromJson<AssetBundleInfoList>(lsAsset.text);
						isAssetBundleInfoList.init();

						Debug.Log(this.isActiveAndEnabled.ToString() ?? "");
						isStatus = Status.Success;
					}

				// Local Csvデータからダウンロードした文章用データに変更
				var terms = bundle.LoadAsset<TextAsset>("Terms.txt");
				// Terms text comes from Terms.txt in the list bundle when present, otherwise from
				// DataManager's own GetTerms; SetTermsStrings receives it either way.
				if (terms == null)
				{
					Debug.Log("Terms Resources");
					DataManager.Instance.SetTermsStrings(DataManager.Instance.GetTerms());
					return;
				}
					else
				{
					Debug.Log("Terms Asset");
					DataManager.Instance.SetTermsStrings(terms);
					return;

				}
				},
				(UnityWebRequest www) =>
				{
					ErrorFailed(www, "AssetBundleManager.CoInitialize");
					isStatus = Status.Fail;
					return;
				},
				(UnityWebRequest www) =>
				{
					ErrorTimeOut(www, "AssetBundleManager.CoInitialize");
					isStatus = Status.Fail;
					return;
				},
				(UnityWebRequest www) =>
				{
				},
				5.0f);
		}
		#endregion
		#region API関連
		/// <summary>
		/// Shows a timeout popup and reloads the Boot scene on OK. Outside Production the large
		/// popup includes the URL and the calling method name; in Production only a short message
		/// asking to try again is shown. CheckSolvitra chooses the Solvitra_PopupController popup,
		/// which is released through PopupManager before the scene load, over ApiPopupController.
		/// </summary>
		private void ErrorTimeOut(UnityWebRequest www, string callMethodName)
		{
			string text = "";
			if (PlayData.Instance.isConnectionType != WebApiManager.ConnectionType.Production)
			{
				text = "タイムアウト\n";
				text += "url:" + www.url + "\n";
				text += "\nfrom:" + callMethodName;

				if (PlayData.Instance.CheckSolvitra())
				{
					PopupManager.GetPopupErrorLarge().GetComponent<Solvitra_PopupController>().DataRepair(null, null, text, () => {
						PopupManager.ReleasePopupErrorLarge();
						SceneChanger.LoadScene(SceneChanger.Scene.Boot);
					});
				}
				else
				{
					ApiPopupController.Instance.ShowOkBigPopup(text, () => {
						SceneChanger.LoadScene(SceneChanger.Scene.Boot);
					});
				}
			}
			else
			{
				text = "タイムアウトしました。\n" +
						"再度実行してください。";

				if (PlayData.Instance.CheckSolvitra())
				{
					PopupManager.GetPopupErrorSmall().GetComponent<Solvitra_PopupController>().DataRepair(null, null, text, () => {
						PopupManager.ReleasePopupErrorSmall();
						SceneChanger.LoadScene(SceneChanger.Scene.Boot);
					});
				}
				else
				{
					ApiPopupController.Instance.ShowOkPopup(text, () => {
						SceneChanger.LoadScene(SceneChanger.Scene.Boot);
					});
				}
			}
		}
		private void ErrorFailed(UnityWebRequest www, string callMethodName)
		{
			// This text is only used in the non-Production branch; the Production branch replaces
			// it.
			string text = "ダウンロード失敗\n" + "url:" + www.url + "\n";
			if (PlayData.Instance.isConnectionType == WebApiManager.ConnectionType.Production)
			{
				if (www.responseCode == 404)
				{
					ErrorFailed404(www, callMethodName);
					return;
				}
				else
				{
					text = "データのダウンロードに失敗しました\n";
					text += www.error;

					if (PlayData.Instance.CheckSolvitra())
					{
						PopupManager.GetPopupErrorSmall().GetComponent<Solvitra_PopupController>().DataRepair(null, null, text, () => {
							PopupManager.ReleasePopupErrorSmall();
							SceneChanger.LoadScene(SceneChanger.Scene.Boot);
						});
					}
					else
					{
						ApiPopupController.Instance.ShowOkPopup(text, () => {
							SceneChanger.LoadScene(SceneChanger.Scene.Boot);
						});
					}
				}
			}
			else
			{
				if (www.responseCode == 404)
				{
					ErrorFailed404(www, callMethodName);
					return;
				}

				text += (www.result == UnityWebRequest.Result.ProtocolError ? "StatusCode:" : "ErrorCode:") + www.responseCode;
				text += "\nerror:" + www.error;
				text += "\nfrom:" + callMethodName;

				if (PlayData.Instance.CheckSolvitra())
				{
					PopupManager.GetPopupErrorLarge().GetComponent<Solvitra_PopupController>().DataRepair(null, null, text, () => {
						PopupManager.ReleasePopupErrorLarge();
						SceneChanger.LoadScene(SceneChanger.Scene.Boot);
					});
				}
				else
				{
					ApiPopupController.Instance.ShowOkBigPopup(text, () => {
						SceneChanger.LoadScene(SceneChanger.Scene.Boot);
					});
				}
			}
		}

		/// <summary>
		/// For the small Solvitra popup, the text area is scaled by 1.2 x 1.1 and the frame by 1.1
		/// x 1.0, and the text is centered before errorMessage404 is shown.
		/// </summary>
		private void ErrorFailed404(UnityWebRequest www, string callMethodName)
		{
			string text = errorMessage404;

			if (PlayData.Instance.CheckSolvitra())
			{
				var popup = PopupManager.GetPopupErrorSmall().GetComponent<Solvitra_PopupController>();
				popup.ResizeTextArea(new Vector2(1.2f,1.1f));
				popup.ResizeFrame(new Vector2(1.1f,1.0f));
				popup.TextAreaCenter();
				popup.DataRepair(null, null, text, () => {
					PopupManager.ReleasePopupErrorSmall();
					SceneChanger.LoadScene(SceneChanger.Scene.Boot);
				});
			}
			else
			{
				ApiPopupController.Instance.ShowDownloadOkPopup(text, () => {
					SceneChanger.LoadScene(SceneChanger.Scene.Boot);
				});
			}
		}
		#endregion

		#region AssetBundle共通動作
		/// <summary>
		/// AssetBundleデータの解放
		/// </summary>
		public void ClearAssetBundle(bool clearflg = false)
		{
			//全てのAssetBundleデータの解放
			foreach (KeyValuePair<string, Data> pair in isDict)
			{
				//hack 会話音声のはunloadAllAssetBundlesで解放されてしまうため、すぐに解放する
				if(pair.Key.IndexOf ("ch_") == 0 && pair.Value.assetBundle != null)
				{
					// clearflg does not apply to these: ch_ bundles are always unloaded with
					// false, which keeps objects already loaded from them.
					pair.Value.assetBundle.Unload(false);
				}
				else if (pair.Value.assetBundle != null)
				{
					// For other bundles, clearflg true also destroys objects already loaded from
					// them; the default false keeps those objects.
					pair.Value.assetBundle.Unload(clearflg);
				}
				else
				{
					Debug.Log($"AssetBundle 解放時にすでに解放されている");
				}
			}
			// Clearing drops every refCount, so the next GetAssetBundle for any name loads it from
			// the cache again.
			isDict.Clear();

			//全てのAssetBundleデータの解放
			AssetBundle.UnloadAllAssetBundles(false);
		}
		#endregion

		#region Download
		/// <summary>
		/// Coroutine that downloads each entry of isDownloadlists in order into the cache, then
		/// deletes the names from DeleteList and calls onComplete. onRuntime receives the finished
		/// count, the total count, the bytes so far and the total bytes. The run ends without
		/// onComplete when initialization has not succeeded, when the list is null or empty, when a
		/// non-streaming download fails or times out, or when a retry times out.
		/// </summary>
		public IEnumerator DownloadAll(UnityAction onComplete, UnityAction<Error> onFailed, UnityAction<int, int, long, long> onRuntime)
		{
			Debug.Log("DownloadAll ");

			if (isStatus != Status.Success)
			{
				Debug.LogErrorFormat("Assetbundle 初期化が完了していないためダウンロードできません。");
				onFailed.Invoke(Error.Failed);

				yield break;
			}

			if (isAssetBundleInfoList == null)
			{
				Debug.LogErrorFormat("Assetbundle ダウンロードの対象がありません。");
				onFailed.Invoke(Error.Failed);

				yield break;
			}

			if (isAssetBundleInfoList.lists.Count == 0)
			{
				Debug.LogErrorFormat("Assetbundle ダウンロードの対象がありません。");
				onFailed.Invoke(Error.Failed);

				yield break;
			}

			// Totals are taken from the list before anything downloads, so the count and size
			// limits passed to onRuntime stay fixed for the whole run.
			long ldownloadMaxSize = isAssetBundleInfoList.GetDownloadMaxSize();
			int ldownloadMaxNum = isAssetBundleInfoList.GetDownloadMaxNum();
			long ldownloadSize = 0;
			int ldownloadNum = 0;
			yield return null;

			Debug.Log("isAssetBundleInfoList.isDownloadlists.Count : " + isAssetBundleInfoList.isDownloadlists.Count.ToString());

			//ダウンロードが必要な AssetBundle を全て取得
			for (int cnt = 0; cnt < isAssetBundleInfoList.isDownloadlists.Count; cnt++)
			{
				// The callbacks set these flags, and they are read only after the download
				// coroutine returns; they are reset for each entry.
				bool isRetry = false;
				bool isBreak = false;
				// The download key is the entry name, an underscore and the hash's string form,
				// and the same key is used for the retry.
				Hash128 listHash = Hash128.Parse(isAssetBundleInfoList.isDownloadlists[cnt].isHath);
				// The base URL is chosen by the entry's isStreamingAssets flag; the retry below
				// always uses the false base.
				yield return AssetBundleCacheManager.Instance.Download(
					FileUtil.GetAssetBundleURLBase(isAssetBundleInfoList.isDownloadlists[cnt].isStreamingAssets) + "/" + FileUtil.GetAssetBundlePlatform(),
					isAssetBundleInfoList.isDownloadlists[cnt].isName + "_" + listHash.ToString(),
					(UnityWebRequest www) =>
					{
						// The callbacks index isDownloadlists with the loop variable cnt, so they
						// rely on being invoked before the loop advances. In a pack, each asset
						// that loads as a TextAsset is saved under its own name and the hash the
						// list gives for that name, and other assets are skipped. A 16-byte
						// zero-filled entry is then saved under the pack's name and hash in place
						// of the pack's bytes.
						if (isAssetBundleInfoList.isDownloadlists[cnt].isPack)
						{
							var bundle = AssetBundle.LoadFromMemory(www.downloadHandler.data);
							if (bundle != null)
							{
								var assetNames = bundle.GetAllAssetNames();
								if (assetNames != null)
								{
									bool isError = false;
									foreach (var assetName in assetNames)
									{
										Debug.Log(assetName ?? "");
										var asset = bundle.LoadAsset<TextAsset>(assetName);
										if (asset != null)
										{
											Debug.Log(asset.name ?? "");
											if (!AssetBundleCacheManager.Save(asset.name, isAssetBundleInfoList.GetHash(asset.name), asset.bytes))
											{
												isError = true;
												break;
											}
										}
									}

									if (!isError)
									{
										byte[] data = new byte[16];
										if (!AssetBundleCacheManager.Save(isAssetBundleInfoList.isDownloadlists[cnt].isName, listHash, data))
										{
											onFailed.Invoke(Error.Save);
										}
										else
										{
											// Progress advances only after the save succeeds, by
											// the whole pack's downloadedBytes; e.g. after
											// downloads of 100 and 250 bytes, ldownloadSize is
											// 350.
											ldownloadNum++;
											ldownloadSize += (long)(www.downloadedBytes);
											onRuntime.Invoke(ldownloadNum, ldownloadMaxNum, ldownloadSize, ldownloadMaxSize);
										}
									}
									else
									{
										onFailed.Invoke(Error.Save);
									}
								}
								else
								{
									onFailed.Invoke(Error.Save);
								}
								// Unload(true) also frees the TextAssets just read, whose bytes
								// are already saved.
								bundle.Unload(true);
							}
							else
							{
								onFailed.Invoke(Error.Save);
							}

							System.GC.Collect();
						}
						else
						{
							// Non-pack entries are saved as the raw response bytes.
							if (!AssetBundleCacheManager.Save(isAssetBundleInfoList.isDownloadlists[cnt].isName, listHash, www.downloadHandler.data))
							{
								onFailed.Invoke(Error.Save);
							}
							else
							{
								ldownloadNum++;
								ldownloadSize += (long)(www.downloadedBytes);
								onRuntime.Invoke(ldownloadNum, ldownloadMaxNum, ldownloadSize, ldownloadMaxSize);
							}
						}
					},
					(UnityWebRequest www) =>
					{
						Debug.Log("Error : " + isAssetBundleInfoList.isDownloadlists[cnt].isName + "_" + listHash.ToString());

						// A streaming entry's failure only marks a retry from the server; a
						// non-streaming failure shows the popup and stops the run.
						if (isAssetBundleInfoList.isDownloadlists[cnt].isStreamingAssets)
						{
							isRetry = true;
						}
						else
						{
							ErrorFailed(www, "AssetBundleManager.DownloadAll");
							onFailed.Invoke(Error.Failed);
							isBreak = true;
						}
					},
					(UnityWebRequest www) =>
					{
						// A timeout from streaming assets is retried from the server, as a
						// failure is; only the server attempt reports timeouts and progress.
						if (!isAssetBundleInfoList.isDownloadlists[cnt].isStreamingAssets)
						{
							ErrorTimeOut(www, "AssetBundleManager.DownloadAll");
							onFailed.Invoke(Error.Failed);
							isBreak = true;
						}
						else
						{
							isRetry = true;
						}
					},
					(UnityWebRequest www) =>
					{
						// Reports the completed total plus the bytes of the download in progress
						// without storing them, e.g. 350 done and 40 received reports 390;
						// ldownloadSize grows only on a successful save.
						if (!isAssetBundleInfoList.isDownloadlists[cnt].isStreamingAssets)
						{
							onRuntime.Invoke(ldownloadNum, ldownloadMaxNum, ldownloadSize + (long)(www.downloadedBytes), ldownloadMaxSize);
						}
					},
					5.0f);

				if (isBreak)
				{
					yield break;
				}

				if (isRetry)
				{
					// The retry repeats the same success handling against the false base URL with
					// the same key, and it reports progress for every entry.
					yield return AssetBundleCacheManager.Instance.Download(
						FileUtil.GetAssetBundleURLBase(false) + "/" + FileUtil.GetAssetBundlePlatform(),
						isAssetBundleInfoList.isDownloadlists[cnt].isName + "_" + listHash.ToString(),
						(UnityWebRequest www) =>
						{
							if (isAssetBundleInfoList.isDownloadlists[cnt].isPack)
							{
								var bundle = AssetBundle.LoadFromMemory(www.downloadHandler.data);
								if (bundle != null)
								{
									var assetNames = bundle.GetAllAssetNames();
									if (assetNames != null)
									{
										bool isError = false;
										foreach (var assetName in assetNames)
										{
											Debug.Log(assetName ?? "");
											var asset = bundle.LoadAsset<TextAsset>(assetName);
											if (asset != null)
											{
												Debug.Log(asset.name ?? "");
												if (!AssetBundleCacheManager.Save(asset.name, isAssetBundleInfoList.GetHash(asset.name), asset.bytes))
												{
													isError = true;
													break;
												}
											}
										}

										if (!isError)
										{
											byte[] data = new byte[16];
											if (!AssetBundleCacheManager.Save(isAssetBundleInfoList.isDownloadlists[cnt].isName, listHash, data))
											{
												onFailed.Invoke(Error.Save);
											}
											else
											{
												ldownloadNum++;
												ldownloadSize += (long)(www.downloadedBytes);
												onRuntime.Invoke(ldownloadNum, ldownloadMaxNum, ldownloadSize, ldownloadMaxSize);
											}
										}
										else
										{
											onFailed.Invoke(Error.Save);
										}
									}
									else
									{
										onFailed.Invoke(Error.Save);
									}
									bundle.Unload(true);
								}
								else
								{
									onFailed.Invoke(Error.Save);
								}

								System.GC.Collect();
							}
							else
							{
								if (!AssetBundleCacheManager.Save(isAssetBundleInfoList.isDownloadlists[cnt].isName, listHash, www.downloadHandler.data))
								{
									onFailed.Invoke(Error.Save);
								}
								else
								{
									ldownloadNum++;
									ldownloadSize += (long)(www.downloadedBytes);
									onRuntime.Invoke(ldownloadNum, ldownloadMaxNum, ldownloadSize, ldownloadMaxSize);
								}
							}
						},
						(UnityWebRequest www) =>
						{
							Debug.Log("Error : " + isAssetBundleInfoList.isDownloadlists[cnt].isName + "_" + listHash.ToString());

							onFailed.Invoke(Error.Failed);
						},
						(UnityWebRequest www) =>
						{
							// Unlike the retry's failure callback, this timeout callback shows a
							// popup and sets isBreak.
							ErrorTimeOut(www, "AssetBundleManager.DownloadAll:Retry");
							onFailed.Invoke(Error.Failed);
							isBreak = true;
						},
						(UnityWebRequest www) =>
						{
							onRuntime.Invoke(ldownloadNum, ldownloadMaxNum, ldownloadSize + (long)(www.downloadedBytes), ldownloadMaxSize);
						},
						5.0f);

					if (isBreak)
					{
						yield break;
					}
				}
			}

			// Each name from DeleteList is removed from the cache directory before onComplete
			// runs.
			List<string> dels = isAssetBundleInfoList.DeleteList();
			for (int cnt = 0; cnt < dels.Count; cnt++)
			{
				Debug.Log("dels :" + cnt.ToString() + ":" + dels[cnt]);
				Delete(dels[cnt]);
			}

			onComplete.Invoke();

			yield break;
		}

		/// <summary>
		/// The path is taken relative to the cache path. A missing file counts as success; an
		/// exception from the delete is logged and returns false.
		/// </summary>
		public static bool Delete(string path)
		{
			string fullPath = FileUtil.GetCachePath() + "/" + path;
			Debug.Log("fullPath:" + fullPath);
			System.IO.FileInfo fi = new System.IO.FileInfo(fullPath);
			if (fi.Exists)
			{
				try
				{
					fi.Delete();
					return true;
				}
				catch (System.Exception e)
				{
					Debug.LogErrorFormat("AssetBundle 削除エラー({0} : {1})", path, e.ToString());
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		#endregion
		#region getAssetBundle
		/// <summary>
		/// Returns the loaded bundle for a name, ignoring case, and loads it from the cache on the
		/// first request. Before initialization succeeds it returns null and records nothing. Later
		/// requests return the same object and increase refCount, e.g. asking for Title and then
		/// title gives one entry with refCount 2. Whatever Load returns, null included, is stored
		/// and returned for later requests until the entry is removed.
		/// </summary>
		public AssetBundle GetAssetBundle(string inName)
		{
			AssetBundle ltAssetBundle = null;
			string lName = inName.ToLower();
			if(isStatus != Status.Success)
			{
				Debug.Log("AssetBundle 初期化ずみではない");
			}
			else
			{
				//既に辞書に存在 ?
				if (isDict.ContainsKey(lName))
				{
					ltAssetBundle = isDict[lName].assetBundle;

					//参照回数カウント
					isDict[lName].refCount++;
				}
				else
				{
					//辞書に存在しない
					//こちらでHashの整合性をしてSaveしているので問題ないチェック不要らしい
					ltAssetBundle = AssetBundleCacheManager.Load(lName, isAssetBundleInfoList.GetHash(lName));
					isDict.Add(lName, new Data(ltAssetBundle));
				}
			}

			return ltAssetBundle;
		}
		#endregion

		#region UnloadAssetBundle
		/// <summary>
		/// AssetBundleデータの解放
		/// </summary>
		public void UnloadAssetBundle(string inName, bool unloadAllLoadedObjects)
		{
			string lName = inName.ToLower();
			if (isStatus == Status.Success && isDict.ContainsKey(lName))
			{
				if (isDict[lName].assetBundle != null)
				{
					isDict[lName].assetBundle.Unload(unloadAllLoadedObjects);
				}
				isDict.Remove(lName);
			}
		}
		#endregion
	}
}
