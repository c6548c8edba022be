/*
 * Builds a script data tree from an XML text asset in the script.unity3d bundle, and offers a
 * per-platform path helper. XMLReadFile walks the root's children as scenes, their children as
 * lines, their children as functions, and each function's attributes as elements, turning tag and
 * attribute names into enum values through the two convert methods. Each call replaces the stored
 * scriptDB and returns it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class ScriptEngine_XML_Loader : MonoBehaviour {
	
	Constains.scriptData scriptDB;

	void Update(){
	}

	// 다큐먼츠 폴더 경로 가져오기
	public static string pathForDocumentsFile( string filename )
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS the last five characters of dataPath and then its last path segment are
			// dropped before Documents is appended.
			string path = Application.dataPath.Substring( 0, Application.dataPath.Length - 5 );
			path = path.Substring( 0, path.LastIndexOf( '/' ) );
			return Path.Combine( Path.Combine( path, "Documents" ), filename );
		}
		else if(Application.platform == RuntimePlatform.Android) 
		{
			string path = Application.persistentDataPath;
			path = path.Substring(0, path.LastIndexOf( '/' ) );
			return Path.Combine( path, filename);
		}
		else
		{
			string path = Application.dataPath;
			path = path.Substring( 0, path.LastIndexOf( '/' ));
			return "file://" + path + '/' + filename;
		}
	}
	
	//Element 이름 Convert(ElementType)
	public Constains.scriptElement.scriptEleName convertElementName(string target)
	{
		// All slashes are removed before Enum.Parse, so a/b parses as ab; a name with no matching
		// member throws ArgumentException, which XMLReadFile does not catch.
		Constains.scriptElement.scriptEleName temp;
			//대상이 스트링 형태로 enum 형태의 이름과 같으면 convert, 없으면 예외 발생
			temp = (Constains.scriptElement.scriptEleName) System.Enum.Parse(
				typeof(Constains.scriptElement.scriptEleName),target.Replace("/",string.Empty));
		return temp;
	}
	//Function Convert(lineType)
	public Constains.scriptFunction.scriptType convertLineType(string target)
	{
		Constains.scriptFunction.scriptType temp;
			//대상이 스트링 형태로 enum 형태의 이름과 같으면 convert, 없으면 예외 발생
			temp = (Constains.scriptFunction.scriptType) System.Enum.Parse(
				typeof(Constains.scriptFunction.scriptType),target.Replace("/",string.Empty));
		return temp;
	}
	
	//XMLReadFile(FileName)
	public Constains.scriptData XMLReadFile (string fileName){
		//대상 XML 파일을 불러온다.
		//AssetBundle로 해당 파일을 불러옴
		AssetBundle scriptAsset = AssetBundleManager.getAssetBundle("script.unity3d");
		TextAsset actuT = scriptAsset.Load(fileName) as TextAsset;
		CommonFunc.DebugLOG(fileName);
		StringReader stringR = new StringReader(actuT.text);
		// One character is consumed here, so the XML reader starts at the second character of the
		// text.
		stringR.Read ();
		
		scriptDB = new Constains.scriptData();
		scriptDB.Scene = new List<Constains.scriptScene>();
		
		//XML 파일 안에 저장된 데이터 셋 만큼 루프 (Scene)
		XmlReader reader = XmlReader.Create (stringR);
		XmlDocument doc = new XmlDocument ();
		doc.Load(reader);
		XmlElement root = doc.DocumentElement;
		XmlNodeList sceneList = root.ChildNodes;
		foreach(XmlNode sceneNode in sceneList){
			Constains.scriptScene scene = new Constains.scriptScene();
			try{
				// A scene without an id attribute gets an empty id instead of failing the load.
				scene.id = sceneNode.Attributes["id"].Value;
			}catch{
				scene.id = string.Empty;
			}
			scene.line = new List<Constains.scriptLine>();

			//Case(Line)
			XmlNodeList lineList = sceneNode.ChildNodes;	
			foreach(XmlNode lineNode in lineList){
				Constains.scriptLine line = new Constains.scriptLine();
				line.function = new List<Constains.scriptFunction>();
				XmlNodeList funcList = lineNode.ChildNodes;
				//Function
				foreach(XmlNode funcNode in funcList){
					Constains.scriptFunction function = new Constains.scriptFunction();
					// The child tag name picks the function type, and each of its attributes
					// becomes one element with the attribute name as type and its text as value.
					function.type = convertLineType(funcNode.Name);
					function.element = new List<Constains.scriptElement>();

					//Element
					foreach( XmlAttribute elementNode in funcNode.Attributes){
						Constains.scriptElement element = new Constains.scriptElement();
						element.name = convertElementName(elementNode.Name);
						element.value = elementNode.Value;
						function.element.Add(element);
					}
					line.function.Add (function);
				}
				scene.line.Add (line);
			}
			scriptDB.Scene.Add (scene);
		}
		return scriptDB;
	}
}
