/*
 * Downloads one asset bundle over HTTP, writes it under the path that
 * XMLManager.PathForExternalFile resolves, then calls the caller's completion action.
 * RunDownloader stores the action, either shows a progress bar or runs hidden, and starts the
 * download coroutine. The coroutine only sets a completion flag, and Update turns that flag into
 * the callback on the main loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.IO;

public class BundleDownloader : MonoBehaviour {		
	public GameObject m_Downloader;
	public Image m_ProgressBar;

	string uri = "http://bundles.example/root/edo/";
	string bundleName = "data.bundle";	
	string assetBundleDirectory = "Assets/Donwloads/";

	bool m_DownloadComplete = false;
	UnityWebRequest request = null;

	DateTime ShowLogo = new DateTime();

	System.Action DownloadCompleteCallBack = null;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (m_Downloader.activeSelf) {
			m_ProgressBar.fillAmount = request.downloadProgress;
			// With the bar visible, the callback waits until the bar shows full progress; when
			// hidden, it fires as soon as the flag is set.
			if (m_DownloadComplete && m_ProgressBar.fillAmount == 1.0f) {
				OnDownloadComplete();
			} 
		} else {
			if (m_DownloadComplete) {
				OnDownloadComplete();
			}
		}
		
	}

	IEnumerator SaveAssetBundleOnDisk()
	{		
		request = UnityWebRequest.Get(uri + bundleName);
		
		yield return request.Send();		
		
		if (!Directory.Exists(XMLManager.PathForExternalFile(assetBundleDirectory)))
		{
			Directory.CreateDirectory(XMLManager.PathForExternalFile(assetBundleDirectory));
		}
		
		Debug.Log ("SaveAssetBundleOnDisk-" + request.isError.ToString());
		Debug.Log ("SaveAssetBundleOnDisk-" + request.responseCode.ToString());
		// The file is written only for a successful 200 response, but the completion flag is set
		// either way, so the callback also runs after a failed download.
		if (!request.isError && request.responseCode == 200)
		{
			File.WriteAllBytes(XMLManager.PathForExternalFile(assetBundleDirectory + bundleName), request.downloadHandler.data);
		}
		
		m_DownloadComplete = true;
	}		
	
	public void RunDownloader(bool isBackground, System.Action callbackFunc) {
		DownloadCompleteCallBack = callbackFunc;
		if (isBackground) {
			m_Downloader.SetActive(false);
		} else {
			m_ProgressBar.fillAmount = 0f;
			m_DownloadComplete = false;
			m_Downloader.SetActive(true);	
		}
		
		Debug.Log("BundleDownloader - start");
		StartCoroutine(SaveAssetBundleOnDisk());
	}
	
	void OnDestroy() {
		if (request != null) {
			request.Dispose();
		}
	}

	void OnDownloadComplete() {
		// Clearing the flag first makes Update fire the callback only once per download.
		m_DownloadComplete = false;
		if (DownloadCompleteCallBack != null)
		{
			DownloadCompleteCallBack();
		}
	}
}
