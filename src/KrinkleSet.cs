/*
 * Defines the XML form of a named KrinkleSet: a name attribute and a list of Krinkle strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
public class KrinkleSet : MonoBehaviour 
{
		[XmlType(TypeName="KrinkleSet")]
		public class Info
		{
		    [XmlAttribute("name")]
	        public string Name;
			
			[XmlElement("Krinkle")]
			public List<string> Elements = new List<string>();    	
		}
}
