/*
 * Loads an XML string table for the active language into a dictionary keyed by integer id and
 * serves lookups through static helpers. LanguageSettings picks the language: an explicit current
 * language first, then the system language if supported, then the default. Localization reads the
 * table in Awake and again whenever ChangeLocalization switches language, then raises
 * OnLocalizationChange so listeners can refresh. A string lookup with a '$' prefix is parsed to a
 * number and routed to the integer lookup, which reloads the table if it is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Spine;
using System.Xml;
using FullInspector;
using System.Linq;
//----------------------------------------------------------------------------------------------------------------------
//Класс LC является хелпер классом для Localization, добавлен для того что бы было удобнее обращатся к Localization.Get
//создавать экземпляры данного класса нельзя(по крайней мере не нужно)
//Пример: label.text = LC.T("$101");
//----------------------------------------------------------------------------------------------------------------------
public class LC{ 
	public static string T(int id){
		return Localization.Get(id);
	}

	public static string T(string id){
		return Localization.Get(id);
	}
}
//----------------------------------------------------------------------------------------------------------------------
//Класс является конфигом для объекта Localization, настройки поддерживаемых языков; текущий язык; язык по-умолчанию.
//----------------------------------------------------------------------------------------------------------------------
public class LanguageSettings: BalanceObject
{
	public class Language
	{
		public SystemLanguage Lang;
		/// <summary>
		/// Folder under Resources; LoadText appends "/strings" to it.
		/// </summary>
		public string Path;
		public string SreID;
	}

	/// <summary>
	/// Lookups return the first entry whose Lang matches, so a duplicated language hides later
	/// entries.
	/// </summary>
	[InspectorName("Поддерживаемые языки")]
	public readonly List<Language> m_SupportedLanguages;

	/// <summary>
	/// Unknown means no explicit choice; the lang property then falls back to the system language.
	/// </summary>
	[InspectorName("Текущий язык")]
	public SystemLanguage m_CurrentLanguage = SystemLanguage.Unknown;

	[InspectorName("Язык по-умолчанию")]
	public readonly SystemLanguage m_DefaultLanguage = SystemLanguage.English;

	public bool IsSupported(SystemLanguage lang)
	{
		return m_SupportedLanguages.FirstOrDefault(l => l.Lang == lang) != null;
	}

	public Language GetLanguage(SystemLanguage lang)
	{
		return m_SupportedLanguages.FirstOrDefault(l => l.Lang == lang);
	}

	/// <summary>
	/// Example: current is Unknown, the system language is French and not listed, the default
	/// English is listed, so the English entry is returned with a warning.
	/// </summary>
	public Language lang
	{
		get
		{
			if(m_CurrentLanguage == SystemLanguage.Unknown)
			{
				var lang = Application.systemLanguage;
				if(IsSupported(lang))
					return GetLanguage(lang);
				else if (IsSupported(m_DefaultLanguage))
				{
					Debug.LogWarning("System language " + lang + "is not supported. Use default language " + m_DefaultLanguage);
					return GetLanguage(m_DefaultLanguage);
				}
				else
				{
					Debug.LogError("Not defined default language");
					// Returns null if English is not listed either.
					return GetLanguage(SystemLanguage.English);
				}
			}
			else
			{
				// Returns null when the chosen language is not in the list.
				return GetLanguage(m_CurrentLanguage);
			}
		}
	}
}
//----------------------------------------------------------------------------------------------------------------------
[ExecuteInEditMode]
public class Localization: BehaviourSingleton<Localization>
{
	public LanguageSettings m_Settings;
	/// <summary>
	/// Maps string id to text for the loaded language; LoadText refills it.
	/// </summary>
	private IDictionary<int, string> m_Content = new Dictionary<int, string>();

//Событие OnLocalizationChange
	public static event Action OnLocalizationChange;
	/// <summary>
	/// With ExecuteInEditMode this also runs in the editor, so texts resolve outside play mode.
	/// </summary>
	private void Awake(){
		LoadText ();
	}

	/// <summary>
	/// Stores the choice in the shared settings object, so lang and currentLanguage report it
	/// afterwards, and reloads before notifying so listeners read the new text.
	/// </summary>
	public void ChangeLocalization(SystemLanguage lang)
	{
		m_Settings.m_CurrentLanguage = lang;
		LoadText();
		if (OnLocalizationChange != null)
			OnLocalizationChange();
	}

	public SystemLanguage currentLanguage{
		get{
			return m_Settings.lang.Lang;
		}
	}

//Метод получает стринг. Параметр (int Id) - иден. стринги из файла с языком
	public string GetText(int id)	{
		string tmp = string.Empty;

		// An empty table triggers a reload; after a failed load the table stays empty and the load
		// is retried on every call.
		if(m_Content.Count == 0)
			LoadText();

		m_Content.TryGetValue(id, out tmp);

		// Missing ids give a visible placeholder, e.g. id 42 gives "{string 42 not found}".
		if (string.IsNullOrEmpty(tmp))
			return "{string " + id + " not found}";
		else
			return tmp;
	}
//В игре при работе используется статитический вариант,
//примеры использования Localization.Get(699), Localization.Get("$699")

	public static string Get(int id){
		// Without an instance the numeric id itself is returned as text.
		if(instance == null) {
			Debug.LogError("Localization not instantiated");
            return id.ToString();
		}

		return instance.GetText (id);
	}

	public static string Get (string id) {
		// Only strings of two or more characters starting with '$' are treated as ids; everything
		// else, including null, passes through unchanged.
		if(id != null && id.Length > 1 && id[0] == '$') {
			// "$$abc" returns "$abc", so literal text can start with a dollar sign.
			if(id[1] == '$') {// escape character
				return id.Substring(1);
			}
			else {
				// Example: "$699" parses to 699 and goes to Get(699); "$abc" logs an error and the
				// raw "$abc" is returned.
				int n = 0;
				if(int.TryParse(id.Substring(1), out n))
					return Get(n);
				else
					Debug.LogError("Bad string id " + id.Substring(1));
			}
		}
		return id;
	}

	private void LoadText()	{
		XmlDocument xmldoc = new XmlDocument ();
		// A null resolver keeps the parser from fetching external resources.
		xmldoc.XmlResolver = null;
		string path = m_Settings.lang.Path + "/strings";
		var asset = Resources.Load(path);

		if (asset == null) {
			Debug.LogError("Couldnt load " + path);
			// The previous table is kept on failure, because Clear runs only after a successful
			// load.
			return;
		}

		xmldoc.LoadXml(asset.ToString());

		m_Content.Clear ();

		// Only the first element child, the root element, is read; its string children fill the
		// table.
		foreach (XmlNode node in xmldoc.ChildNodes)
			if (node.NodeType == XmlNodeType.Element){
				AddContent (node);
				break;
			}
	}	

	private void AddContent(XmlNode xNode){
		foreach (XmlNode node in xNode.ChildNodes){
			if (node.LocalName.Equals("string")){
				// Each string element needs an integer id attribute; a missing or non-numeric id
				// throws, and a duplicate id makes Add throw.
				var id = int.Parse(node.Attributes.GetNamedItem("id").Value);
				var tmp = node.InnerText;
				// Empty texts are stored as a placeholder, so GetText's own check only catches
				// absent ids.
				m_Content.Add(id, (!string.IsNullOrEmpty(tmp))?tmp :  "String " + id + " not found");
			}
		}
	}
}
