/*
 * Lets a component register one log file, an HTML table or a CSV, keyed by that component. Each
 * Log call writes one row: the current values of reflected fields ("auto rows") followed by
 * caller-given values. HTML rows switch background colour when a flagged field changes. Init must
 * create the dictionary before any registration. Files are closed by SingletonClean or when the
 * live singleton is destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Per-component log state: the open writer, the auto columns, the number of custom columns and the
/// current HTML row colour.
/// </summary>
public class LoggerLog
{
	public StreamWriter stream;
	public List<LoggerAutoRow> autoRows = new List<LoggerAutoRow>();
	public int customRows;
	public LoggerType type;
	
	public string color = Logger.firstC;
	
	public LoggerLog (StreamWriter stream, List<LoggerAutoRow> autoRows, int customRows, LoggerType type) {
		this.stream = stream;
		this.autoRows = autoRows;
		this.customRows = customRows;
		this.type = type;
	}
	
	public bool ChangeColor {
		get {
			// Count, unlike a short-circuiting check, asks every row, so each row's cached last
			// value is refreshed on every call.
			return autoRows.Count(a => a.ChangeColor) > 0;
		}
	}
}

/// <summary>
/// Reads a public field by name through reflection, from instance, or with a null instance for a
/// static field, and turns the value into a string.
/// </summary>
public class LoggerAutoRow
{
	public Type type;
	public string field;
	public object instance;
	public bool changeBG;
	
	private string lastValue;
	
	public LoggerAutoRow(Type type, string field, object instance = null, bool changeBG = false) {
		this.type = type;
		this.field = field;
		this.instance = instance;
		this.changeBG = changeBG;
	}
	
	public bool ChangeColor {
		get {
			// The old value is saved first because reading Value overwrites lastValue. The first
			// read compares against null, so a flagged row counts as changed on its first call.
			string oldValue = lastValue;
			return changeBG && Value != oldValue;
		}
	}
	
	public string Value {
		get {
			lastValue = type.GetField(this.field).GetValue(instance).ToString();
			return lastValue;
		}
	}
}

public class Logger : Singleton<Logger>, IManager
{
	/// <summary>
	/// One log per component. It stays null until Init runs.
	/// </summary>
	private static Dictionary<Component,LoggerLog> outputs;

	public static bool showInConsole = false;
	
	/// <summary>
	/// HTML prologue with table styling and a filter script reference. It is written once at the
	/// top of each HTML file.
	/// </summary>
	private static string head = "<html><head><style>tr{border:1px solid black;}td{text-align:left}</style><script src=\"http://www.javascripttoolbox.com/libsource.php/table/source/table.js\"></script></head><table class=\"autofilter\">";
	private static string end = "</table></html>";
	
	private static string csvSeparator = ";";
	
	public static string firstC = "#FFFFFF";
	public static string secondC = "#CCCCFF";

	/// <summary>
	/// Closes the files and then empties the map, so later Log calls for those components do
	/// nothing until they register again.
	/// </summary>
	public void SingletonClean() {
		CloseOutputs();
		outputs.Clear();
	}

	public override void Init() {
		outputs = new Dictionary<Component, LoggerLog>();
	}

	public static void RegisterHTMLLogger (Component owner, List<LoggerAutoRow> autoRows, int customRows) {
		// A second registration for the same component is ignored, and the first file stays in
		// use.
		if(outputs.ContainsKey(owner)) { return ; }
		
		// The file name is the owner's name, its type and a timestamp. It is a relative path, so
		// it resolves against the process working directory.
		StreamWriter stream = new StreamWriter(owner.name + "_" + owner.GetType().ToString() + System.DateTime.Now.ToString("-yyyy-dd-M--HH-mm-ss") + ".html");
		stream.WriteLine(head);
		stream.WriteLine("<tr>");
		// Writes one header cell with a filter input per auto column, and empty header cells for
		// the custom columns.
		for(int i = 0; i < autoRows.Count; i++) {
			stream.Write("<th class=\"filterable\"><input name=\"filter\" size=\"8\" onkeyup=\"Table.filter(this,this)\"></th>");
		}
		for(int i = 0; i < customRows; i++) {
			stream.WriteLine("<th></th>");			
		}
		stream.WriteLine("</tr>");
		
		outputs.Add(owner, new LoggerLog(stream, autoRows, customRows, LoggerType.HTML));
	}
	
	public static void RegisterCSVLogger (Component owner, List<LoggerAutoRow> autoRows, int customRows = 0) {
		if(outputs.ContainsKey(owner)) { return ; }
		
		// CSV files get no header row.
		StreamWriter stream = new StreamWriter(owner.name + "_" + owner.GetType().ToString() + System.DateTime.Now.ToString("-yyyy-dd-M--HH-mm-ss") + ".csv");
		
		outputs.Add(owner, new LoggerLog(stream, autoRows, customRows, LoggerType.CSV));
	}

	/// <summary>
	/// Writes only to HTML logs. A null or unregistered caller is ignored.
	/// </summary>
	public static void Log (object o, Component caller, int row = 0) {
		if(caller == null || !outputs.ContainsKey(caller)) { return ; }
		
		Log(o, outputs[caller], row);
	}
	
	/// <summary>
	/// Writes only to CSV logs. A null or unregistered caller is ignored.
	/// </summary>
	public static void Log (Component caller, params object[] o) {
		if(caller == null || !outputs.ContainsKey(caller)) { return ; }
		
		Log(outputs[caller], o);
	}
	
	/// <summary>
	/// Every value is followed by ";", so the auto value 5 and the arguments "a" and 3 give the
	/// line "5;a;3;".
	/// </summary>
	private static void Log (LoggerLog log, params object[] o) {
		if(log.type == LoggerType.CSV) {
			foreach(LoggerAutoRow row in log.autoRows) {
				log.stream.Write(row.Value + csvSeparator);
			}
			for(int i = 0; i < o.Length; i++) {
				log.stream.Write(o[i].ToString() + csvSeparator);
				if(showInConsole) { UnityEngine.Debug.Log(o[i].ToString()); }
			}
			
			log.stream.Write(log.stream.NewLine);
		}
	}
	
	/// <summary>
	/// The colour is toggled before the row is written. Only the custom cell whose index equals row
	/// gets o. With customRows 3 and row 1, the second of three cells is filled. A row outside the
	/// range leaves all of them empty.
	/// </summary>
	private static void Log (object o, LoggerLog log, int row) {
		if (log.type == LoggerType.HTML) {
			if(log.ChangeColor) {
				log.color = log.color == firstC ? secondC : firstC;
			}
			log.stream.WriteLine("<tr bgcolor=\"" + log.color + "\">");
			foreach(LoggerAutoRow log2 in log.autoRows) {
				log.stream.WriteLine("<td>" + log2.Value + "</td>");
			}
			for(int i = 0; i < log.customRows; i++) {
				log.stream.WriteLine("<td>");
				if(i == row) {
					log.stream.WriteLine(o.ToString());
					if(showInConsole) { UnityEngine.Debug.Log(o.ToString()); }
				}
				log.stream.WriteLine("</td>");
			}
			log.stream.WriteLine("</tr>");
		}
	}
	
	private void OnDestroy () {
		// Only the live singleton closes the files.
		if(this != Singleton<Logger>.Me) { return ; }
		CloseOutputs();
	}

	/// <summary>Closes every log: HTML logs get the closing tags before flush.</summary>
	private static void CloseOutputs () {
		// Entries stay in the map after their streams close. Only SingletonClean removes them.
		foreach(KeyValuePair<Component, LoggerLog> entry in outputs) {
			if(entry.Value.type == LoggerType.HTML) {
				entry.Value.stream.WriteLine(end);
			}
			entry.Value.stream.Flush();
			entry.Value.stream.Close();
		}
	}
}
