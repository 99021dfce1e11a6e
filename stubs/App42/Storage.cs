// Stand-in for App42's storage service: JSON documents kept in memory per database and collection.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
	public enum Operator { INLIST }

	public class Query
	{
		internal readonly System.Func<Dictionary<string, object>, bool> matches;

		internal Query(System.Func<Dictionary<string, object>, bool> matches) { this.matches = matches; }
	}

	public static class QueryBuilder
	{
		/// <summary>INLIST: the document's key holds one of the values of the list.</summary>
		public static Query Build(string key, object value, Operator op) =>
			new Query(d => d.TryGetValue(key, out object v) && ((IEnumerable)value).Cast<object>().Any(x => x?.ToString() == v?.ToString()));
	}

	public class Storage
	{
		public IList<JSONDocument> jsonDocList = new List<JSONDocument>();

		public IList<JSONDocument> GetJsonDocList() => jsonDocList;

		public class JSONDocument
		{
			public string jsonDoc;

			public string GetJsonDoc() => jsonDoc;
		}
	}

	public class StorageService : App42Service
	{
		/// <summary>
		/// Documents live only in memory for this run, keyed by database and collection name, while
		/// App42 keeps them on its server.
		/// </summary>
		static readonly Dictionary<string, List<Dictionary<string, object>>> s_Collections = new Dictionary<string, List<Dictionary<string, object>>>();

		/// <summary>Replaces the document whose key holds that value, else adds it.</summary>
		public void SaveOrUpdateDocumentByKeyValue(string dbName, string collectionName, string key, string value, Dictionary<string, object> json, App42CallBack requestCallback) =>
			Answer(requestCallback, $"save {key}={value} in {dbName}/{collectionName}", () =>
			{
				List<Dictionary<string, object>> docs = Collection(dbName, collectionName);
				docs.RemoveAll(d => d.TryGetValue(key, out object v) && v?.ToString() == value);
				docs.Add(new Dictionary<string, object>(json));
				return Response(docs.Skip(docs.Count - 1));
			});

		public void FindDocumentsByQuery(string dbName, string collectionName, Query query, App42CallBack requestCallback) =>
			Answer(requestCallback, $"find in {dbName}/{collectionName}", () =>
			{
				var found = Collection(dbName, collectionName).Where(query.matches).ToList();
				if (found.Count == 0) throw new App42Exception("No document found in " + dbName + "/" + collectionName);
				return Response(found);
			});

		static List<Dictionary<string, object>> Collection(string dbName, string collectionName)
		{
			string name = dbName + "/" + collectionName;
			if (!s_Collections.TryGetValue(name, out var docs)) s_Collections[name] = docs = new List<Dictionary<string, object>>();
			return docs;
		}

		static Storage Response(IEnumerable<Dictionary<string, object>> docs)
		{
			var storage = new Storage();
			foreach (var d in docs) storage.jsonDocList.Add(new Storage.JSONDocument { jsonDoc = JsonSerializer.Serialize(d) });
			return storage;
		}
	}
}
