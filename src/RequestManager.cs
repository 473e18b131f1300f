using System; 
using System.IO; 
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary; 
using UnityEngine;

// REQUEST MANAGER
// This loads once from the disk, and continues to stay in memory.
// this holds all the requests that this user has received. 
// also holds code to add/remove requests. 
public class RequestManager : MonoBehaviour
{
	public string fileName;
	private List<Request> requests;

	public List<Request> getRequests()
	{
		// Returns the live list, so a caller's edits change what SaveToDisk writes.
		return requests;
	}

	public void RemoveHelpRequest(string id, bool isHelp)
	{
		// isHelp is matched against isAsk, so false removes that user's gift requests.
		requests.RemoveAll(t => t.userId == id && t.isAsk == isHelp);
	}

	public void RemoveAllGiftRequests()
	{
		requests.RemoveAll(t => !t.isAsk);
	}

	public void AddRequest(Request request)
	{
		// requests stays null until LoadFromDisk runs in Start.
		if (requests == null)
		{
			requests = new List<Request>();
		}

		for (int i = 0; i < requests.Count; i++)
		{
			if (requests[i].userId == request.userId &&
				requests[i].isAsk == request.isAsk)
			{
				// On a duplicate, the existing entry is kept and only its time moves forward.
				if (request.timeCreated > requests[i].timeCreated)
				{
					requests[i].timeCreated = request.timeCreated;
				}

				return;
			}
		}

		requests.Add(request);
	}

	// Use this for initialization
	void Start()
	{
		LoadFromDisk();
	}

	// Update is called once per frame
	void Update()
	{

	}

	//Loads request from externally
	void LoadFromDisk()
	{
		requests = new List<Request>();

		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new RequestBinder();
		// fileName is appended with no separator added.
		string path = Application.persistentDataPath + fileName;

		if (File.Exists(path))
		{
			using (FileStream fileStream = File.Open (path, FileMode.Open))
			{
				requests = (List<Request>)binaryFormatter.Deserialize(fileStream);               
			}
        } else {
         // Writes an empty list so the next load finds a file.
         SaveToDisk();
        }
    }

	// Saves the request data to disk.
	public void SaveToDisk()
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		string path = Application.persistentDataPath + fileName;
		FileStream fileStream = File.Create(path);

		binaryFormatter.Serialize(fileStream, requests);

		fileStream.Close();
	}

	// Only lets the saved request list and plain value types be read back.
	private sealed class RequestBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			// Unlisted types fail the whole load rather than being built.
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Unexpected type in request data: " + typeName);
			}
			return type;
		}

		private static bool IsAllowed(Type type)
		{
			while (type.IsArray)
			{
				type = type.GetElementType();
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) ||
				type == typeof(TimeSpan) || type == typeof(decimal))
			{
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsAllowed(type.GetGenericArguments()[0]);
			}
			// Any other type must come from the assembly that defines Request.
			return type.Assembly == typeof(Request).Assembly;
		}
	}
}
