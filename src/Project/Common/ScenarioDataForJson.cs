/*
 * Holds the same scenario header and config as ScenarioData under shorter names, with ScenarioList
 * and IPA stored as strings.
 */
using System.Collections.Generic;
using UnityEngine;
using Project.Common;
namespace Project.Common{
	public class ScenarioDataForJson{	//for Json
		public int Ver = 0;
		public int SVer = 0;
		public string Player;
		public string Name = "";
		public ScenarioData.ScenarioConfig Config = new ScenarioData.ScenarioConfig();
		public List<string> ScenarioList = new List<string>();
		public string IPA = "";
	}
}
