/*
 * Verifies and fills Unity's asset bundle cache as one state-machine step, first from the bundles
 * shipped inside the app package, then from the remote asset server. Enter parses the app version
 * and starts the first requests. DoUpdate is then polled and moves _checkState through a chain:
 * version info, then manifests, then the bundles those manifests list, with the pack side first
 * and the remote side second. Every WWW request in flight shares _inChachingWWWList, and each
 * phase clears or drains that list before the next phase starts. Reaching Complete sets the state
 * phase to Complete, so Leave reports success to the completion callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public sealed class WVeriftCacheState:WGameState
{
	/// <summary>
	/// Counter persisted under Pre_manifest_version_code and incremented before each manifest load;
	/// it is passed as the version to LoadFromCacheOrDownload, and it is the value saved as the
	/// valid full manifest version when caching succeeds.
	/// </summary>
	private int _pre_manifest_version_code;

	//当前游戏版本名 转 为游戏版本号的列表
	private List<int> _currentPackVersionCodes = new List<int>();

	//包体内的资源是否是完整的
	private bool  _isFullAssetInPack = true;

	//远程服务器资源是否完整
	private bool _isFullUpdateFromRemote = true;

	//包体内工程资源版本号对照字典
	private Dictionary<EResourcesProject, AssetsVersionInfo>  _packProject2VersionInfo = new Dictionary<EResourcesProject, AssetsVersionInfo>();
	//包体内工程资源WWW资源对应工程的类型字典
	private Dictionary<UnityEngine.WWW, EResourcesProject> _packWWW2ProjectDict = new Dictionary<UnityEngine.WWW, EResourcesProject>();
	//包体内工程资源清单字典
	private Dictionary<EResourcesProject, AssetBundleManifest> _packProject2ManifestDict = new Dictionary<EResourcesProject, AssetBundleManifest>();

	//远程服务器工程资源版本号对照字典
	private Dictionary<EResourcesProject, AssetsVersionInfo>  _remoteProject2VersionInfo = new Dictionary<EResourcesProject, AssetsVersionInfo>();
	//远程服务器工程资源WWW资源对应工程的类型字典
	private Dictionary<UnityEngine.WWW, EResourcesProject> _remoteWWW2ProjectDict = new Dictionary<UnityEngine.WWW, EResourcesProject>();
	//远程服务器工程资源清单字典
	private Dictionary<EResourcesProject, AssetBundleManifest> _remoteProject2ManifestDict = new Dictionary<EResourcesProject, AssetBundleManifest>();

	//所有均等待缓存的资源
	private Dictionary<AssetBundleManifest, List<string>> _allWaitingCacheBundleDict = new Dictionary<AssetBundleManifest, List<string>>();

	//正在缓存中的资源
	private List<WWW> _inChachingWWWList = new List<WWW>();

	//是否有新的资源从内嵌资源包拷贝到本地
	private bool _hasNewAssetCacheFromPack;

	//重新缓存远程资源的计时器
	private WTimer _reCacheRemoteTimer;

	//当前工作状态
	private  ECheckState  _checkState ;

	//验证开始时间
	private DateTime _verifyStartDT;

	public WVeriftCacheState(WGameMachine machine):base(machine)
	{

	}

	public override bool Enter(WState preState,StateArgs stateArgs)
	{
		// Setup runs only when the base state accepts entry, meaning a machine is present and the
		// state is not already Doing; otherwise the base queues a false completion callback if one
		// was supplied.
		if(base.Enter(preState,stateArgs))
		{
			// Start time used by the Complete case to log the total elapsed seconds.
			_verifyStartDT = DateTime.Now;

			string version = Application.version;
			// Example: version "1.2.3" becomes [1, 2, 3], while "1.2.beta" fails at its third part
			// and leaves the list empty.
			string[] versions = version.Split('.');

			int code;
			for(int i = 0,imax = versions.Length;i < imax;i++)
			{
				if(int.TryParse(versions[i],out code))
				{
					_currentPackVersionCodes.Add(code);
				}
				else
				{
					// Any non-numeric part clears the whole list, so a partly parsed version is
					// never compared.
					_currentPackVersionCodes.Clear();
					break;
				}
			}

			// With an empty list, any version info read later fails the part-count comparison,
			// because Split returns at least one part, so that side is rejected.
			if(_currentPackVersionCodes.Count == 0)
			{
				Debug.LogError("当前游戏版本名 " + version + " 无法执行版本比较!");
			}

			// Restores the persisted manifest counter, or 0 when the key has never been written.
			_pre_manifest_version_code = PlayerPrefs.GetInt(WPlayerPrefsKey.Pre_manifest_version_code.ToString(),0);

			// Starts the first phase; DoUpdate drives the rest.
			CachePackVersionInfo();
			return true;
		}
		return false;
	}


	/// <summary>
	/// Phases handled by DoUpdate: pack phases come before remote ones, and ReCacheRemote loops
	/// back into CachingRemoteManifest.
	/// </summary>
	private enum ECheckState
	{
		//正在缓存内嵌资源版本信息
		CachingPackVersionInfo,
		//正在缓存内嵌资源配置文件
		CachingPackManifest,
		//正在缓存内嵌资源
		CachingPackAssets,

		//下载远程资源版本信息
		CachingRemoteVersionInfo,
		//下载远程资源配置文件
		CachingRemoteManifest,
		//正在缓存远程资源
		CachingRemoteAssets,
		//重新缓存远程资源,5秒一次
		ReCacheRemote,

		//完成
		Complete
	}


	/// <summary>
	/// Polled to advance verification. Each case handles the requests that have finished, removes
	/// them from the in-flight list, and starts the next phase only once that list is empty.
	/// </summary>
	public override void DoUpdate()
	{
		base.DoUpdate();

		switch(_checkState)
		{
			case ECheckState.CachingPackVersionInfo:
			{
				// Finished requests are removed in place, so decrementing both i and imax keeps
				// the index on the element that shifted down and keeps the bound matched to the
				// shorter list.
				for(int i = 0,imax = _inChachingWWWList.Count;i < imax;i ++)
				{
					if(_inChachingWWWList[i].isDone)
					{
						if(string.IsNullOrEmpty(_inChachingWWWList[i].error))
						{
							// Only the first AssetsVersionInfo in the bundle is used;
							// Unload(false) frees the bundle but keeps the loaded objects, so
							// tempInfos stays usable.
							AssetsVersionInfo[] tempInfos = _inChachingWWWList[i].assetBundle.LoadAllAssets<AssetsVersionInfo>();
							_inChachingWWWList[i].assetBundle.Unload(false);
							_inChachingWWWList[i].Dispose();

							// An empty bundle records null for its project, which rejects the pack
							// in the check below; a request that errored records nothing for its
							// project.
							if(tempInfos == null || tempInfos.Length == 0)
							{
								Debug.LogError("内嵌资源版本信息读取失败,url " + _inChachingWWWList[i].url);
								_packProject2VersionInfo.Add(_packWWW2ProjectDict[_inChachingWWWList[i]],null);
							}
							else
							{
								Debug.Log("内嵌资源版本信息 " + _packWWW2ProjectDict[_inChachingWWWList[i]] + " supportMinVersionCode " + tempInfos[0].supportMinVersionCode);
								_packProject2VersionInfo.Add(_packWWW2ProjectDict[_inChachingWWWList[i]],tempInfos[0]);
							}
						}
						else
						{
							Debug.LogError("缓存内嵌资源版本信息失败,url " + _inChachingWWWList[i].url + " error " + _inChachingWWWList[i].error);
							_inChachingWWWList[i].Dispose();
						}

						_packWWW2ProjectDict.Remove(_inChachingWWWList[i]);
						_inChachingWWWList.RemoveAt(i);
						i--;
						imax--;
					}
				}


				// The version check runs only after every version-info request has finished.
				if(_inChachingWWWList.Count == 0)
				{
					bool isAccess = true;

					// isAccess starts true and is set to false by a null info, an unparsable or
					// differently shaped minimum version, or a minimum above the app version; with
					// no entries at all it stays true.
					foreach(var v in _packProject2VersionInfo.Values)
					{
						if(v == null || !isAccess)
						{
							isAccess = false;
							break;
						}

						// The minimum must have the same number of dot-separated parts as the app
						// version, so "1.2" checked against 1.2.3 is rejected.
						string[] supportMinVersionCodes = v.supportMinVersionCode.Split('.');
						if(supportMinVersionCodes.Length == _currentPackVersionCodes.Count)
						{
							List<int> minVersionCodes = new List<int>();
							int code;
							for(int i = 0,imax = supportMinVersionCodes.Length;i < imax;i ++)
							{
								
								if(int.TryParse(supportMinVersionCodes[i],out code))
								{
									minVersionCodes.Add(code);
								}
								else
								{
									minVersionCodes.Clear();
									break;
								}
							}

							if(minVersionCodes.Count == _currentPackVersionCodes.Count)
							{
								// Parts are compared from the most significant one. With app
								// version 1.2.3, minimum 1.3.0 is rejected at the second part (3 >
								// 2), 1.1.9 is accepted there (1 < 2), and 1.2.3 is accepted after
								// every part ties.
								for(int i = 0,imax = _currentPackVersionCodes.Count;i < imax;i++)
								{
									if(minVersionCodes[i] > _currentPackVersionCodes[i])
									{
										isAccess = false;
										Debug.LogError("内嵌资源包不支持当前版本应用程序!");
										break;
									}
									if(minVersionCodes[i] < _currentPackVersionCodes[i])
									{
										break;
									}
								}
							}
							else
							{
								isAccess = false;
								Debug.LogError("内嵌资源包版本号和应用程序版本号规则不匹配!");
							}
						}
						else
						{
							isAccess = false;
							Debug.LogError("内嵌资源包版本号和应用程序版本号规则不匹配!");
						}
					}

					// An accepted pack goes on to its manifests; a rejected pack skips all pack
					// caching and goes straight to the remote side.
					if(isAccess)
					{
						CachePackManifest();
					}
					else
					{
						CacheRemoteVersionInfo();
					}
				}
			}
			break;

			case ECheckState.CachingPackManifest:
			{
				for(int i = 0,imax = _inChachingWWWList.Count;i < imax;i ++)
				{
					if(_inChachingWWWList[i].isDone)
					{
						if(string.IsNullOrEmpty(_inChachingWWWList[i].error))
						{
							// Only the first manifest in the bundle is kept, keyed by the project
							// the request was created for.
							AssetBundleManifest[] tempManifests = _inChachingWWWList[i].assetBundle.LoadAllAssets<AssetBundleManifest>();
							_inChachingWWWList[i].assetBundle.Unload(false);
							_inChachingWWWList[i].Dispose();

							if(tempManifests == null || tempManifests.Length == 0)
							{
								// A missing manifest only marks the pack as incomplete; projects
								// whose manifests did load still have their bundles cached.
								_isFullAssetInPack = false;
								Debug.LogError("读取内嵌资源配置失败,url " + _inChachingWWWList[i].url);
							}
							else
							{
								_packProject2ManifestDict.Add(_packWWW2ProjectDict[_inChachingWWWList[i]],tempManifests[0]);
							}
						}
						else
						{
							Debug.LogError("缓存内嵌资源配置失败,url " + _inChachingWWWList[i].url + " error " + _inChachingWWWList[i].error);
							_inChachingWWWList[i].Dispose();
							_isFullAssetInPack = false;
						}

						_packWWW2ProjectDict.Remove(_inChachingWWWList[i]);
						_inChachingWWWList.RemoveAt(i);
						i--;
						imax--;
					}
				}

				//当前正在缓存的资源数量
				if(_inChachingWWWList.Count == 0)
				{
					foreach(var v in _packProject2ManifestDict.Values)
					{
						// Each manifest with bundles gets its own queue of bundle names; the manifest
						// object itself is the key. An empty queue would never be dropped.
						string[] bundles = v.GetAllAssetBundles();
						if(bundles.Length != 0)
							_allWaitingCacheBundleDict.Add(v,WTools.ToDynList<string>(bundles));
					}
					// The phase switches even when no manifest listed any bundles; the next call
					// then finds nothing queued and moves on to the remote side.
					_checkState = ECheckState.CachingPackAssets;
				}
			}
			break;

			case ECheckState.CachingPackAssets:
			{
				if(_allWaitingCacheBundleDict.Count != 0)
				{
					// Fills free request slots up to ClientConfig.WWW_SYNC_NUM. Each pass takes
					// the next name from each manifest's queue in turn. Names already cached under
					// their hash are dropped without a request, while starting a request breaks
					// out, so the next pass begins again at the first manifest.
					while(_allWaitingCacheBundleDict.Count != 0 && _inChachingWWWList.Count < ClientConfig.WWW_SYNC_NUM)
					{
						foreach(var v in _packProject2ManifestDict)
						{
							//还有该资源配置的资源没有被缓存
							if(_allWaitingCacheBundleDict.ContainsKey(v.Value) && _allWaitingCacheBundleDict[v.Value].Count != 0)
							{
								// The hash is read before the name is removed from the queue,
								// because both steps use element 0.
								Hash128 tempHash128 = v.Value.GetAssetBundleHash(_allWaitingCacheBundleDict[v.Value][0]);
								string sourceUrl = ClientConfig.PACK_ASSET_ROOT_PATH + WTools.GetAssetPathPrefix(v.Key) + "/" + _allWaitingCacheBundleDict[v.Value][0];

								sourceUrl = System.Web.HttpUtility.UrlPathEncode(sourceUrl);

								_allWaitingCacheBundleDict[v.Value].RemoveAt(0);

								if(_allWaitingCacheBundleDict[v.Value].Count == 0)
								{
									// Emptied queues are removed so the while loop can end once
									// the dictionary is empty.
									_allWaitingCacheBundleDict.Remove(v.Value);
								}


								// The cache is checked by URL together with the bundle hash, so a
								// bundle whose hash has changed is requested again.
								if(Caching.IsVersionCached(sourceUrl,tempHash128))
								{
									//已经缓存了，不需要再次缓存
								}
								else
								{
									Debug.Log("需要从内嵌资源缓存,url " + sourceUrl + " hash128" + tempHash128);
									_hasNewAssetCacheFromPack = true;
									// LoadFromCacheOrDownload stores the packaged bundle in the
									// cache under this hash.
									_inChachingWWWList.Add(WWW.LoadFromCacheOrDownload(sourceUrl,tempHash128));
									break;
								}
							}
						}
					}
				}

				// These requests only need to land in the cache, so a successful bundle is
				// unloaded straight away.
				for(int i = 0,imax = _inChachingWWWList.Count;i < imax;i ++)
				{
					if(_inChachingWWWList[i].isDone)
					{
						if(string.IsNullOrEmpty(_inChachingWWWList[i].error))
						{
							Debug.Log("缓存内嵌资源成功,url " + _inChachingWWWList[i].url);
							_inChachingWWWList[i].assetBundle.Unload(false);
							_inChachingWWWList[i].Dispose();
						}
						else
						{
							Debug.LogError("缓存内嵌资源失败,url " + _inChachingWWWList[i].url + " error " + _inChachingWWWList[i].error);
							_inChachingWWWList[i].Dispose();
							_isFullAssetInPack = false;
						}
						_inChachingWWWList.RemoveAt(i);
						i--;
						imax--;
					}
				}

				// Pack caching is finished only when nothing is in flight and no names are queued.
				if(_inChachingWWWList.Count == 0 && _allWaitingCacheBundleDict.Count == 0)
				{
					// The manifest version is recorded as valid only when something was actually
					// copied from the pack and no copy failed.
					if(_hasNewAssetCacheFromPack && _isFullAssetInPack)
					{
						PlayerPrefs.SetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString(),_pre_manifest_version_code);
						Debug.Log("保存可用的资源配置版本号:" + _pre_manifest_version_code);
					}


					if(!_isFullAssetInPack)
					{
						Debug.LogError("当前内嵌资源不包含一个完整的资源系统!");
					}

					// The remote check follows whether or not the pack turned out complete.
					CacheRemoteVersionInfo();
				}
			}
			break;

			case ECheckState.CachingRemoteVersionInfo:
			{
				for(int i = 0,imax = _inChachingWWWList.Count;i < imax;i ++)
				{
					if(_inChachingWWWList[i].isDone)
					{
						if(string.IsNullOrEmpty(_inChachingWWWList[i].error))
						{
							AssetsVersionInfo[] tempInfos = _inChachingWWWList[i].assetBundle.LoadAllAssets<AssetsVersionInfo>();
							_inChachingWWWList[i].assetBundle.Unload(false);
							_inChachingWWWList[i].Dispose();

							if(tempInfos == null || tempInfos.Length == 0)
							{
								Debug.LogError("远程资源版本信息读取失败,url " + _inChachingWWWList[i].url);
								_remoteProject2VersionInfo.Add(_remoteWWW2ProjectDict[_inChachingWWWList[i]],null);
							}
							else
							{
								Debug.Log("远程资源版本信息 " + _remoteWWW2ProjectDict[_inChachingWWWList[i]] + " supportMinVersionCode " + tempInfos[0].supportMinVersionCode);
								_remoteProject2VersionInfo.Add(_remoteWWW2ProjectDict[_inChachingWWWList[i]],tempInfos[0]);
							}
						}
						else
						{
							Debug.LogError("缓存远程资源版本信息失败,url " + _inChachingWWWList[i].url + " error " + _inChachingWWWList[i].error);
							_inChachingWWWList[i].Dispose();
						}

						_remoteWWW2ProjectDict.Remove(_inChachingWWWList[i]);
						_inChachingWWWList.RemoveAt(i);
						i--;
						imax--;
					}
				}


				if(_inChachingWWWList.Count == 0)
				{
					bool isAccess = true;

					// Same part-by-part minimum-version check as on the pack side, applied to the
					// remote version info.
					foreach(var v in _remoteProject2VersionInfo.Values)
					{
						if(v == null || !isAccess)
						{
							isAccess = false;
							break;
						}

						string[] supportMinVersionCodes = v.supportMinVersionCode.Split('.');
						if(supportMinVersionCodes.Length == _currentPackVersionCodes.Count)
						{
							List<int> minVersionCodes = new List<int>();
							int code;
							for(int i = 0,imax = supportMinVersionCodes.Length;i < imax;i ++)
							{
								if(int.TryParse(supportMinVersionCodes[i],out code))
								{
									minVersionCodes.Add(code);
								}
								else
								{
									minVersionCodes.Clear();
									break;
								}
							}

							if(minVersionCodes.Count == _currentPackVersionCodes.Count)
							{
								for(int i = 0,imax = _currentPackVersionCodes.Count;i < imax;i++)
								{
									if(minVersionCodes[i] > _currentPackVersionCodes[i])
									{
										isAccess = false;
										Debug.LogError("远程资源包不支持当前版本应用程序!");
										break;
									}
									if(minVersionCodes[i] < _currentPackVersionCodes[i])
									{
										break;
									}
								}
							}
							else
							{
								isAccess = false;
								Debug.LogError("远程资源包版本号和应用程序版本号规则不匹配!");
							}
						}
						else
						{
							isAccess = false;
							Debug.LogError("远程资源包版本号和应用程序版本号规则不匹配!");
						}
					}


					if(isAccess)
					{
						CacheRemoteManifest();
					}
					else
					{
						// A rejected or unreadable remote version ends verification without
						// requesting any remote manifest.
						_checkState = ECheckState.Complete;
					}
				}
			}
			break;

			case ECheckState.CachingRemoteManifest:
			{
				for(int i = 0,imax = _inChachingWWWList.Count;i < imax;i ++)
				{
					if(_inChachingWWWList[i].isDone)
					{
						if(string.IsNullOrEmpty(_inChachingWWWList[i].error))
						{


							AssetBundleManifest[] tempManifests = _inChachingWWWList[i].assetBundle.LoadAllAssets<AssetBundleManifest>();
							_inChachingWWWList[i].assetBundle.Unload(false);
							_inChachingWWWList[i].Dispose();

							if(tempManifests == null || tempManifests.Length == 0)
							{
								// A missing remote manifest marks the update as incomplete, which
								// later decides between finishing and retrying.
								_isFullUpdateFromRemote = false;
								Debug.LogError("读取远程资源配置失败,url " + _inChachingWWWList[i].url);
							}
							else
							{
								_remoteProject2ManifestDict.Add(_remoteWWW2ProjectDict[_inChachingWWWList[i]],tempManifests[0]);
							}
						}
						else
						{
							Debug.LogError("缓存远程资源配置失败,url " + _inChachingWWWList[i].url + " error " + _inChachingWWWList[i].error);
							_inChachingWWWList[i].Dispose();
							_isFullUpdateFromRemote = false;
						}

						_remoteWWW2ProjectDict.Remove(_inChachingWWWList[i]);
						_inChachingWWWList.RemoveAt(i);
						i--;
						imax--;
					}
				}

				//当前正在缓存的资源数量
				if(_inChachingWWWList.Count == 0)
				{
					foreach(var v in _remoteProject2ManifestDict.Values)
					{
						string[] bundles = v.GetAllAssetBundles();
						if(bundles.Length != 0)
							_allWaitingCacheBundleDict.Add(v,WTools.ToDynList<string>(bundles));
					}
					_checkState = ECheckState.CachingRemoteAssets;
				}
			}
			break;

			case ECheckState.CachingRemoteAssets:
			{
				if(_allWaitingCacheBundleDict.Count != 0)
				{
					// Same scheduling as for pack bundles, but using the remote root path; remote
					// downloads do not set _hasNewAssetCacheFromPack.
					while(_allWaitingCacheBundleDict.Count != 0 && _inChachingWWWList.Count < ClientConfig.WWW_SYNC_NUM)
					{
						foreach(var v in _remoteProject2ManifestDict)
						{
							//还有该资源配置的资源没有被缓存
							if(_allWaitingCacheBundleDict.ContainsKey(v.Value) && _allWaitingCacheBundleDict[v.Value].Count != 0)
							{
								Hash128 tempHash128 = v.Value.GetAssetBundleHash(_allWaitingCacheBundleDict[v.Value][0]);
								string sourceUrl = ClientConfig.REOMTE_ASSET_ROOT_PATH + WTools.GetAssetPathPrefix(v.Key) + "/" + _allWaitingCacheBundleDict[v.Value][0];

								sourceUrl = System.Web.HttpUtility.UrlPathEncode(sourceUrl);

								_allWaitingCacheBundleDict[v.Value].RemoveAt(0);

								if(_allWaitingCacheBundleDict[v.Value].Count == 0)
								{
									_allWaitingCacheBundleDict.Remove(v.Value);
								}


								if(Caching.IsVersionCached(sourceUrl,tempHash128))
								{
									//已经缓存了，不需要再次缓存
								}
								else
								{
									Debug.Log("需要从服务器缓存资源,url " + sourceUrl + " hash128" + tempHash128);
									_inChachingWWWList.Add(WWW.LoadFromCacheOrDownload(sourceUrl,tempHash128));
									break;
								}
							}
						}
					}
				}

				for(int i = 0,imax = _inChachingWWWList.Count;i < imax;i ++)
				{
					if(_inChachingWWWList[i].isDone)
					{
						if(string.IsNullOrEmpty(_inChachingWWWList[i].error))
						{
							Debug.Log("缓存远程资源成功,url " + _inChachingWWWList[i].url);
							_inChachingWWWList[i].assetBundle.Unload(false);
							_inChachingWWWList[i].Dispose();
						}
						else
						{
							Debug.LogError("缓存远程资源失败,url " + _inChachingWWWList[i].url + " error " + _inChachingWWWList[i].error);
							_inChachingWWWList[i].Dispose();
							_isFullUpdateFromRemote = false;
						}
						_inChachingWWWList.RemoveAt(i);
						i--;
						imax--;
					}
				}

				if(_inChachingWWWList.Count == 0 && _allWaitingCacheBundleDict.Count == 0)
				{
					// Unlike the pack side, this save does not require that any new bundle was
					// downloaded, only that none failed.
					if(_isFullUpdateFromRemote)
					{
						PlayerPrefs.SetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString(),_pre_manifest_version_code);
						Debug.Log("成功使用当前资源服务器最新资源,保存当前可用的资源配置版本号：" + _pre_manifest_version_code);
						_checkState = ECheckState.Complete;
					}
					else
					{
						Debug.LogWarning("无法完整的更新到当前资源服务器的资源版本!");
						// Outside Debug mode an incomplete update still completes, using whichever
						// bundles reached the cache.
						if(ClientConfig.UPDATE_MODE != EAssetsUpdateMode.Debug)
						{
							_checkState = ECheckState.Complete;
						}
						else
						{
							Debug.LogError("无法更新服务器资源，无法进行游戏，5秒后自动进行重试!");
							// In Debug mode, ReCacheRemote retries after 5 seconds.
							_checkState = ECheckState.ReCacheRemote;
						}
					}
				}
			}
			break;

			case ECheckState.ReCacheRemote:
				// The timer is created on the first call in this phase and dropped when it
				// expires, so each retry waits a fresh 5 seconds.
				if(_reCacheRemoteTimer == null)
				{
					_reCacheRemoteTimer = new WTimer(5f);
				}

				if(_reCacheRemoteTimer.IsExpired(false))
				{
					_reCacheRemoteTimer = null;
					// A retry restarts from the remote manifests, not from the version info, under
					// a newly incremented counter.
					CacheRemoteManifest();
				}
				break;

			case ECheckState.Complete:
				Debug.Log("资源验证和更新总耗时 " + ((DateTime.Now - _verifyStartDT).TotalSeconds) + " 秒!");
				// Setting the phase to Complete lets Leave pass true to the stored completion
				// callback.
				_statePhase = EStatePhase.Complete;
				break;
		}
	}

	/// <summary>
	/// 缓存包体内工程版本信息内容
	/// </summary>
	private void CachePackVersionInfo()
	{
		// Clears leftover requests and mappings so this phase tracks only its own version-info
		// requests.
		_inChachingWWWList.Clear();
		_packWWW2ProjectDict.Clear();

		WWW temp;
		string tempURL;

		// One plain WWW request per entry, so version info is read fresh rather than through the
		// bundle cache.
		foreach(var v in WMainfestPool.project2versionInfoPath)
		{
			tempURL = ClientConfig.PACK_ASSET_ROOT_PATH + v.Value;
			tempURL = System.Web.HttpUtility.UrlPathEncode(tempURL);

			temp = new WWW(tempURL);
			Debug.Log("加载内嵌资源包资源包版本信息,url " + temp.url);
			_inChachingWWWList.Add(temp);
			// The request object is the key that maps a finished request back to its project.
			_packWWW2ProjectDict.Add(temp,v.Key);
		}

		_checkState = ECheckState.CachingPackVersionInfo;
	}

	/// <summary>
	/// 缓存包体内工程清单内容
	/// </summary>
	private void CachePackManifest()
	{
		// Incrementing and persisting the counter first gives the manifests a higher cache version
		// than earlier rounds, so LoadFromCacheOrDownload fetches them again instead of reusing an
		// older cached copy.
		_pre_manifest_version_code ++;
		PlayerPrefs.SetInt(WPlayerPrefsKey.Pre_manifest_version_code.ToString(),_pre_manifest_version_code);

		_inChachingWWWList.Clear();
		_packWWW2ProjectDict.Clear();

		WWW temp;
		string tempURL;

		foreach(var v in WMainfestPool.project2manifestPath)
		{
			tempURL = ClientConfig.PACK_ASSET_ROOT_PATH + v.Value;
			tempURL = System.Web.HttpUtility.UrlPathEncode(tempURL);

			temp = WWW.LoadFromCacheOrDownload(tempURL,_pre_manifest_version_code);
			Debug.Log("加载内嵌资源配置,url " + temp.url + " version " + _pre_manifest_version_code);
			_inChachingWWWList.Add(temp);
			_packWWW2ProjectDict.Add(temp,v.Key);
		}
		
		_checkState = ECheckState.CachingPackManifest;
	}

	/// <summary>
	/// 缓存远程服务器工程版本信息内容
	/// </summary>
	private void CacheRemoteVersionInfo()
	{
		Debug.Log("当前网络环境 Application.internetReachability " + Application.internetReachability.ToString());
		Debug.Log("当前热更新配置 " + ClientConfig.UPDATE_MODE.ToString());
		// The remote update runs in Debug mode regardless of network, in Auto mode on any
		// connection, and in Wifi mode only on local-area reachability; otherwise verification
		// ends.
		if(
			ClientConfig.UPDATE_MODE == EAssetsUpdateMode.Debug ||
			(Application.internetReachability != NetworkReachability.NotReachable
			 && ClientConfig.UPDATE_MODE == EAssetsUpdateMode.Auto) ||
			(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
			 && ClientConfig.UPDATE_MODE == EAssetsUpdateMode.Wifi))
		{
			_inChachingWWWList.Clear();
			_remoteWWW2ProjectDict.Clear();

			WWW temp;
			string tempURL;

			foreach(var v in WMainfestPool.project2versionInfoPath)
			{
				tempURL = ClientConfig.REOMTE_ASSET_ROOT_PATH + v.Value;
				tempURL = System.Web.HttpUtility.UrlPathEncode(tempURL);

				temp = new WWW(tempURL);
				Debug.Log("开始加载远程资源版本信息,url " + temp.url);
				_inChachingWWWList.Add(temp);
				_remoteWWW2ProjectDict.Add(temp,v.Key);
			}
			
			_checkState = ECheckState.CachingRemoteVersionInfo;
		}
		else
		{
			_checkState = ECheckState.Complete;
		}
	}
	
	/// <summary>
	/// 缓存远程服务器工程清单内容
	/// </summary>
	private void CacheRemoteManifest()
	{
		_inChachingWWWList.Clear();
		_remoteWWW2ProjectDict.Clear();
		// Clearing the manifest map and resetting the full-update flag gives a retry a fresh
		// result.
		_remoteProject2ManifestDict.Clear();

		_isFullUpdateFromRemote = true;

		// The counter is shared with the pack side, so remote manifests get a number above the one
		// the pack round used.
		_pre_manifest_version_code ++;

		PlayerPrefs.SetInt(WPlayerPrefsKey.Pre_manifest_version_code.ToString(),_pre_manifest_version_code);

		WWW temp;
		string tempURL;

		foreach(var v in WMainfestPool.project2manifestPath)
		{
			tempURL = ClientConfig.REOMTE_ASSET_ROOT_PATH + v.Value;
			tempURL = System.Web.HttpUtility.UrlPathEncode(tempURL);

			temp = WWW.LoadFromCacheOrDownload(tempURL,_pre_manifest_version_code);
			
			Debug.Log("加载服务器资源配置,url " + temp.url + " version " + _pre_manifest_version_code);
			_inChachingWWWList.Add(temp);
			_remoteWWW2ProjectDict.Add(temp,v.Key);
		}

		_checkState = ECheckState.CachingRemoteManifest;
	}

}
