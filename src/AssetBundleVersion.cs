/*
 * Stores version numbers read from JSON. An int value is a scene version, and an object value is
 * an asset group that maps asset names to versions. All keys are lowercased on insert and on
 * lookup, so lookups ignore case; a missing entry gives 0, an empty pair or null.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using System;

public class AssetBundleVersion {
	private Dictionary<string, Dictionary<string, int>> assetVersion = new Dictionary<string, Dictionary<string, int>>();
	private Dictionary<string, int> sceneVersion = new Dictionary<string, int>();

	public AssetBundleVersion() {
		
	}

	/// <summary>
	/// Uses Dictionary.Add, so a key that is already present throws; a non-int value must be an
	/// object whose members all cast to int.
	/// </summary>
	public void Add(string key, JsonData value) {
		if(value.IsInt) {
			// Scene keys are lowercased here, and asset-group keys below are lowercased too,
			// to match the lowercased lookups.
			sceneVersion.Add(key.ToLower(), (int)value);
		}else {
			Dictionary<string, int> version = new Dictionary<string, int>();
			foreach(string subKey in value.Keys) {
				version.Add(subKey.ToLower(), (int)value[subKey]);
			}
			assetVersion.Add(key.ToLower(), version);
		}
	}

	public int SceneVersion(string name) {
		name = name.ToLower();
		if(sceneVersion.ContainsKey(name)) {
			return sceneVersion[name];
		}
		return 0;
	}

	/// <summary>
	/// Checks the asset group first and then falls back to a scene of that name; returns 0 when
	/// neither matches.
	/// </summary>
	public int AssetVersionFrom(string asset, string name) {
		asset = asset.ToLower();
		name = name.ToLower();

		int version = 0;
		if(assetVersion.ContainsKey(asset)) {
			assetVersion[asset].TryGetValue(name, out version);
		}else if(sceneVersion.ContainsKey(asset)) {
			version = sceneVersion[asset];
		}
		return version;
	}

	/// <summary>
	/// Searches every group for the lowercased path+name and returns that group's key with the
	/// version; with no match it returns the default pair (null key, 0).
	/// </summary>
	public KeyValuePair<string, int> AssetVersion(string path, string name) {
		int version;
		foreach(string key in assetVersion.Keys) {
			if(assetVersion[key].TryGetValue((path + name).ToLower(), out version)) {
				return new KeyValuePair<string, int>(key, version);
			}
		}
		return new KeyValuePair<string, int>();
	}

	/// <summary>
	/// A scene gives a one-element array and a group gives its distinct versions, for example {a:3,
	/// b:3, c:5} gives 3 and 5; an unknown key gives null.
	/// </summary>
	public int[] AllVersions(string key) {
		key = key.ToLower();
		if(sceneVersion.ContainsKey(key)) {
			return new int[]{sceneVersion[key]};
		}else if(assetVersion.ContainsKey(key)) {
			HashSet<int> set = new HashSet<int>();
			foreach(int value in assetVersion[key].Values){
				set.Add(value);
			}
			return set.ToArray();
		}
		return null;
	}
}
