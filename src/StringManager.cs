/*
 * Loads localized UI text from an XML file inside an asset bundle and returns it by key.
 * readStringXML must run before either getString overload, because it creates the table they read.
 * For each entry it keeps only the text for the region passed in. The second getString fills
 * #-delimited placeholders for a fixed set of keys.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using UnityEngine;

public static class StringManager {
	private static GameManager GM = null;
	
	public enum type {
		TEXTONLY,
		FRONT,
		BACK,
		SP
	}

	private static Hashtable stringList;
	private static Constains.regionCode regionCode;

	public static void readStringXML(Constains.regionCode region) {
		// GameMaster생성
		GM = GameObject.FindGameObjectWithTag("GAMEMASTER").GetComponent<GameManager>();

		string fileName = "stringText.xml";
		regionCode = region;

		// Rebuilt on each call, so calling again with another region replaces all the text.
		stringList = new Hashtable();
		
		AssetBundle tmpAB = AssetBundleManager.getAssetBundle("script.unity3d", 1);
		TextAsset tmpText = tmpAB.Load(fileName) as TextAsset;
		StringReader reader = new StringReader(tmpText.text);
		
		// UTF-8 인코딩에서 BOM을 스킵(ReadToEnd한 텍스트의 0번째에 \ufeff가 따라옴)
		reader.Read();
		
		XmlReader xmlReader = XmlReader.Create(reader);
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.Load(xmlReader);
		
		XmlElement xmlElement = xmlDocument.DocumentElement;
		XmlNodeList xmlNodeList = xmlElement.ChildNodes;
		// Each root child is one entry. Its "code" child gives the key, and the child named after
		// the region gives the text, with literal \n sequences turned into line breaks. A missing
		// region child leaves the text empty.
		foreach (XmlNode xmlNode in xmlNodeList) {
			string index = string.Empty;
			string content = string.Empty;
			
			XmlNodeList xmlNodeList2 = xmlNode.ChildNodes;
			foreach (XmlNode xmlNode2 in xmlNodeList2) {
				if (xmlNode2.Name == "code") {
					index = xmlNode2.InnerText;
				} else if (xmlNode2.Name == region.ToString()) {
					content = xmlNode2.InnerText.Replace("\\n", "\n");
				}
			}
			// Hashtable.Add throws on a duplicate key, so two entries with the same code, or two
			// entries that both lack a code child, stop loading.
			stringList.Add(index, content);
		}
	}
	
	/// <summary>
	/// A missing key returns a message that includes the key, for example "Cant find stringManager
	/// - code : store_99", instead of throwing.
	/// </summary>
	public static string getString(string key) {
		if (stringList.ContainsKey(key))
			return stringList[key].ToString();
	
		return "Cant find stringManager - code : " + key;
	}

	public static string getString(string key, params string[] inputParam) {
		// The key must exist: the Hashtable indexer returns null for an absent key, and calling
		// ToString on that throws.
		string tmpString = stringList[key].ToString();
		// Keys not listed come back unchanged. inputParam needs at least as many entries as the
		// key has placeholders. For example, "auction_2" with ("100", "gold", "3") replaces
		// #price#, #price type# and #n# in turn.
		switch (key) {
		case "officeMain_4":
		case "officeFriend_5":
		case "produce_2":
		case "produce_9":
		case "produce_16":
		case "produce_18":
		case "produce_19":
		case "produce_22":
		case "questNormal_3":
		case "questRare_1":
		case "questRare_7":
		case "scout_7":
		case "scoutResult_2":
		case "scoutResult_5":
		case "store_5":
		case "store_6":
		case "store_7":
		case "store_8":
		case "store_11":
		case "rollbook_0":
		case "etc_17":
		case "audition_2":
		case "vote_5":
			tmpString = tmpString.Replace ("#n#", inputParam[0]);
			break;
		case "topbar_6":
			tmpString = tmpString.Replace ("#item name#", inputParam [0]).Replace ("#n#", inputParam [1]);
			break;
		case "store_3":
		case "produce_13":
		case "questRare_8":
		case "scoutResult_8":
			tmpString = tmpString.Replace ("#i#", inputParam[0]).Replace ("#j#", inputParam[1]);
			break;
		case "store_10":
			tmpString = tmpString.Replace ("#item name#", inputParam[0]).Replace ("#n#", inputParam[1]);
			break;
		case "auction_0":
		case "auction_1":
			tmpString = tmpString.Replace ("#price#", inputParam[0]).Replace ("#price type#", inputParam[1]);
			break;
		case "auction_2":
			tmpString = tmpString.Replace ("#price#", inputParam[0]).Replace ("#price type#", inputParam[1]).Replace ("#n#", inputParam[2]);
			break;
		case "audition_3":
			tmpString = tmpString.Replace ("#name#", inputParam[0]);
			break;
		case "audition_4":
			tmpString = tmpString.Replace ("#price#", inputParam[0]).Replace ("#name#", inputParam[1]);
			break;
		}
		
		return tmpString;
	}
}
