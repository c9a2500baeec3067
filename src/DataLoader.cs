/*
 * Queues named text-file downloads and fetches them in the background from a fixed base address,
 * then hands each file's text to its callback. RequestData only appends to a list. Update starts
 * at most one queued request per frame, oldest first, while fewer than 16 downloads are running.
 * Each download coroutine makes up to five attempts, logging each error and waiting a frame before
 * retrying. It calls the callback only when an attempt succeeded. The single instance is created
 * on its own new GameObject the first time Get is read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
 
//非同步 資料下載器
public class DataLoader : MonoBehaviour
{
    public const string URL = "http://gamedata-host.example/";
	private const string urlGameFile = URL + "gamedata/";
	
	/// <summary>
	/// Count of running download coroutines; each coroutine raises it before its first attempt and
	/// lowers it after the retry loop, and Update compares it with 16.
	/// </summary>
	private int downloadingCount;
	
	private class DataRequest
	{
		public string name; //資料名稱(檔名)
		public OnDataReady onDataReady; //資料下載後要執行的delegate
	}
	
	private List<DataRequest> dataRequestList = new List<DataRequest>();
	
	//載入檔案時要執行的delegate
	public delegate void OnDataReady(string name, string text);
	
	private static DataLoader instance;
	
	public static int DownloadCount = 0;
	
	//singleton
	public static DataLoader Get
	{
		get
		{
			if(instance == null)
			{
				GameObject go = new GameObject("DataLoader");
				instance = go.AddComponent<DataLoader>();
			}
			
			return instance;
		}
	}
	
	//request資料
	public void RequestData(string name, OnDataReady onDataReady)
	{
		DataRequest request = new DataRequest();
		request.name = name;
		request.onDataReady = onDataReady;
		dataRequestList.Add(request);
	}
	
	private void Update()
	{
		// With 16 downloads running, queued requests wait; after one finishes, the next is started
		// on a later frame.
		if(downloadingCount < 16)
		{
			if(dataRequestList.Count > 0)
			{
				DataRequest request = dataRequestList[0];
				dataRequestList.RemoveAt(0);
				
				StartCoroutine(RequestData_Coroutine(request));
			}
		}
	}
	
	//request資料(非同步)
	private IEnumerator RequestData_Coroutine(DataRequest dataRequest)
	{
		string text = string.Empty;
		WWW www = null;
		string url = string.Format(urlGameFile + dataRequest.name);
		
		int trycount = 0;
		
		string error = string.Empty;
		
		downloadingCount ++;
		
		// Three failures then a success leave error empty with trycount 3, so the loop exits and
		// the callback runs; five failures end the loop with error still set and no callback.
		do
		{
			error = string.Empty;
			
			try
			{
				www = new WWW(url);
			}
			catch(Exception e)
			{
				error = "[DataLoader] " + e.Message;
			}
			
			if(error == string.Empty)
			{
				yield return www;
			
				if(!string.IsNullOrEmpty(www.error))
				{
					error = "[DataLoader] " + www.error;
				}
			
				if(error == string.Empty)
				{
					try
					{ 
						text = www.text;
					}
					catch(Exception e)
					{
						error = "[DataLoader] " + e.Message;
					}
				}
			
				www.Dispose();
			}
			
			if(error != string.Empty)
			{
				Debug.LogError(error + " " + url);
				// Each failed attempt waits until the end of the frame before the next try.
				yield return new WaitForEndOfFrame();
				trycount ++;
			}
		}while(error != string.Empty && trycount < 5);
		
		downloadingCount --;
		
		if(error == string.Empty && dataRequest.onDataReady != null)
		{
			// The file name is passed back so one callback can serve several requests.
			dataRequest.onDataReady(dataRequest.name, text);
		}
	}
}
