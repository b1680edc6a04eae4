/*
 * Turns a help object into a styled XML page on disk that a web browser can show. FillData picks
 * the cmdlet path or the about-topic path from the object's runtime type. Each path first copies a
 * template from the application base directory to a new GUID-named .xml file and loads it into
 * m_xmlDoc. It then writes values into the template's elements and saves over the copy, whose
 * location Path exposes. Repeated sections follow one pattern: the first item fills the first
 * element found by tag name, and each later item fills a clone appended beside it.
 */
using System;
using System.IO;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
	/// <summary>
	/// Fill some HTML (XML) file by value from property helpData.
	/// The purpose is show help with special style in WebBrowser.
	/// </summary>
	internal class DataToXML
    {
        #region Constant
        /// <summary>
        /// Both templates must sit in the application base directory, because PrepareFile copies
        /// them from there; File.Copy throws if the source file is absent.
        /// </summary>
        private const string TEMPLATE_XML_PATH = "template.xml";
        private const string TEMPLATE_FOR_TEXT_XML_PATH = "template_.xml";

        public const string EXTENSIONS_FILE = ".xml";
        public const string TITLE_TAG_NAME = "title";
        public const string SYNOPSIS_TAG_NAME = "synopsis";
        public const string SYNTAX_TAG_NAME = "syntax";
        public const string DESCRIPTION_TAG_NAME = "description";
        public const string COMMON_PARAM_TAG_NAME = "CommonParameters";
        public const string INPUT_TYPE_TAG_NAME = "InputType";
        public const string RETURN_TYPE_TAG_NAME = "ReturnType";
        public const string NOTES_TAG_NAME = "Notes";
        public const string LINK_TAG_NAME = "link";
        public const string PARAMETER_TAG_NAME = "param";
        public const string PARAMETERS_TAG_NAME = "params";
        public const string EXAM_TAG_NAME = "exam";
        public const string EXAMS_TAG_NAME = "exams";
        public const string EXAM_INFO_TAG_NAME = "exItem";
        public const string INFORMATION_TAG_NAME= "item";
        /// <summary>
        /// Separator used to split about-topic text and example code into one element per line, and
        /// appended after each input or return type name.
        /// </summary>
        public const string LIMITER = "\r\n";
        #endregion

        #region Fields
        /// <summary>
        /// Full path of the filled copy; PrepareFile sets it, and callers read it back through Path
        /// once FillData returns.
        /// </summary>
        private string m_Path;
        /// <summary>
        /// Document loaded from the copy; every Fill and Add method edits it in memory until the
        /// single Save at the end of each path.
        /// </summary>
        private XmlDocument m_xmlDoc;
		/// <summary>
		/// Kept only until the load finishes; it is closed in PrepareFile's finally block.
		/// </summary>
		private XmlReader m_xmlReader;
        #endregion

        #region Ctor
        public DataToXML()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets Path to file
        /// </summary>
        public string Path
        {
            // Stays null until FillData has handled a cmdlet or about-topic object; for any other
            // object type no file is made.
            get { return m_Path; }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Copy html template for fill and prepare for work
        /// </summary>
        private void PrepareFile(string templateName)
        {
            // The copy is written next to the template, so the base directory must be writable or
            // File.Copy throws.
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // A new GUID per call gives each page a distinct file name, so File.Copy, which does
            // not overwrite here, does not hit an existing file.
            string pathToFile = Guid.NewGuid().ToString() + EXTENSIONS_FILE;
			File.Copy(System.IO.Path.Combine(path, templateName), System.IO.Path.Combine(path, pathToFile));
            m_Path = System.IO.Path.Combine(path, pathToFile);
            m_xmlDoc = new XmlDocument();
            // Null resolvers on both the document and the reader stop external entities and DTDs
            // from being fetched during the load.
            m_xmlDoc.XmlResolver = null;
			m_xmlReader = null;
			try
			{
				XmlTextReader textReader = new XmlTextReader(m_Path);
				textReader.XmlResolver = null;
				m_xmlReader = textReader;
				m_xmlDoc.Load(m_xmlReader);
			}
			finally
			{
				// The reader is closed even when Load throws, so the copied file is not left open.
				if (m_xmlReader != null)
					m_xmlReader.Close();
			}
        }

        /// <summary>
        /// Fill values text in XML documen(for cmd help)
        /// </summary>
        private void FillStructInXML(CmdLetHelpInformer helpData)
        {
            // Each call makes a fresh copy of the cmdlet template, so a second FillData on the
            // same instance points Path at a new file.
            PrepareFile(TEMPLATE_XML_PATH);
            CmdLetHelpInformer data = helpData;
            //Filling InputType and Returntype
            FillInputReturnTypeValues(data.ReturnValues, RETURN_TYPE_TAG_NAME);
            FillInputReturnTypeValues(data.InputTypes , INPUT_TYPE_TAG_NAME);
            //Filling Details Element
            FillDetailsInfo(data.Details);
            //Filling description
            TextItemsToFile(DESCRIPTION_TAG_NAME , data.Description);
            //Filling syntax
            FillSyntaxItemsToFile(data.Syntax);
            //Filling examples info
            FillExamplesInfo(data.Examples);
            //Filling parameters
            FillParametersInfo(data.Parameters);
            //Filling Navigation links
            FillLinkValues(data.RelatedLinks);
            //Filling Notes(Alerts)
            FillNotesValues(data.AlertSet);
            
            // Saving overwrites the copy at m_Path, which is the file the browser is later sent
            // to.
            m_xmlDoc.Save(m_Path);
        }
		
		/// <summary>
		/// Fill values text in XML documen(for "about_*" help)
		/// </summary>
		private void FillSpecTextInXML(AboutHelpInfo helpdata)
		{
			PrepareFile(TEMPLATE_FOR_TEXT_XML_PATH);
			//Filling text
			string[] data = helpdata.Text.Split(new string[] { LIMITER }, StringSplitOptions.None);
			// Each line becomes one item element, e.g. "a\r\nb" fills the template item with "a"
			// and a clone with "b"; an empty Text still fills the first item with an empty string,
			// because Split returns one element.
			FillTextValues(data);
			//Filling navigation links
			if (helpdata.Links != null && helpdata.Links.Count > 0)
				FillSpecLinkValues(helpdata.Links);
			else
				ClearTitleForLinks();

			m_xmlDoc.Save(m_Path);
		}
		/// <summary>
		/// Clear title of section "related links"
		/// </summary>
		private void ClearTitleForLinks()
		{
			// Takes the document's first title element as the related-links heading; it must have
			// a child node, whose text is emptied while the element itself stays.
			XmlNodeList linksList = m_xmlDoc.GetElementsByTagName(TITLE_TAG_NAME);
			XmlNode link = linksList.Item(0);
			link.FirstChild.InnerText = string.Empty;
		}
		/// <summary>
		/// Fill Navigation links(These links have different templates, thats why there is a separate function)
		/// </summary>
		private void FillSpecLinkValues(System.Collections.Generic.IList<NavigationLinkInfo> info)
		{
			if (info == null)
				return;

			// False for the first link so it reuses the template link; true afterwards so each
			// later link fills a clone.
			bool leaveTemplateLink = false;
			foreach (NavigationLinkInfo link in info)
			{
				// Argument order matters: LinkText ends up in the link's second child and
				// LinkDescription in its first, see AddSpecLinkToFile.
				AddSpecLinkToFile(leaveTemplateLink, link.LinkText, link.LinkDescription);
				leaveTemplateLink = true;
			}
		}
		/// <summary>
		/// Prepare string to fill
		/// </summary>
		private void PrepareSpecExInfoValues(string data , XmlNode node)
		{
			// Lines are split on CRLF with empty entries kept, so blank lines stay as empty line
			// elements, e.g. "a\r\n\r\nb" gives three lines.
			string[] info = data.Split(new string[] { LIMITER }, StringSplitOptions.None);
			FillSpecExInfoValues(info , node);
		}
		/// <summary>
		/// use for "Example" secion we need fill flat text without special format text
		/// </summary>
		private void FillSpecExInfoValues(string[] info , XmlNode node)
		{
			if (info == null)
				return;

			// The node's first child takes the first line, and clones of it, appended to the same
			// node, take the rest in order.
			bool leaveTemplateLink = false;
			foreach (string item in info)
			{
				AddExampleInfoToFile(leaveTemplateLink, item , node);
				leaveTemplateLink = true;
			}
		}
		/// <summary>
		/// Fill description values
		/// </summary>
		private void FillTextValues(string[] info)
		{
			bool leaveTemplateLink = false;
			foreach (string item in info)
			{
				AddTextInfoToFile(leaveTemplateLink, item);
				leaveTemplateLink = true;
			}
		}
		/// <summary>
		/// Add new text field in file
		/// </summary>
		private void AddTextInfoToFile(bool IsNeedNewNode, string dataToFile)
		{
			//Get item node
			XmlNodeList itemsList = m_xmlDoc.GetElementsByTagName(INFORMATION_TAG_NAME);
			// Item(0) stays the original first item, because clones are appended after it; each
			// clone therefore copies that already-filled element and then has its text
			// overwritten.
			XmlNode ItemNode = itemsList.Item(0);
			XmlNode newItemNode;

			//clone node and propagete him to another parrent node
			if (IsNeedNewNode)
			{
				newItemNode = ItemNode.Clone();
				itemsList.Item(0).ParentNode.AppendChild(newItemNode);
			}
			else
			{
				newItemNode = ItemNode;
			}
			// Writes into the item's first child, so the template item must have a child node.
			newItemNode.FirstChild.InnerText = dataToFile;
		}
		#endregion

		#region Handle CmdHelp
		/// <summary>
        /// Fill given file by value from property helpData
        /// </summary>
		public void FillData(object helpData)
        {
            // The cast decides the path; an object of neither type leaves Path null and writes
            // nothing.
            CmdLetHelpInformer cmdData = helpData as CmdLetHelpInformer;
            if (cmdData != null)
            {
                //Is cmd let
                FillStructInXML(cmdData);
            }

			AboutHelpInfo aboutData = helpData as AboutHelpInfo;
			if (aboutData != null)
			{
				FillSpecTextInXML(aboutData);
			}
        }
        /// <summary>
        /// Find target tag  and insert new value
        /// </summary>
        private void EditTextValue(string path , string itemValue)
        {
            // Only the first element with the tag is changed; setting InnerText replaces all of
            // its children with one text node.
            XmlNodeList itemList = m_xmlDoc.GetElementsByTagName(path);
            XmlNode item = itemList.Item(0);
            item.InnerText = itemValue;
        }
        /// <summary>
        /// Fill text properties of CmdHelp
        /// </summary>
        private void TextItemsToFile(string tagName , System.Collections.Generic.IList<string> data)
        {
            // Pieces are joined with no separator, e.g. ["Gets ", "items."] becomes "Gets items.".
            string itemValue = string.Empty;
            if (data == null)
                return;
            foreach (string text in data)
                itemValue += text;
            EditTextValue(tagName, itemValue);
        }
        /// <summary>
        /// fill value which need for "Parameters" section(of cmdlet help)
        /// </summary>
        private void FillParametersInfo(System.Collections.Generic.IList<ParametersInfo> data)
        {
            //If parameters is absent  we need delete target tag(PARAMETERS_TAG_NAME)
            if (data == null)
            {
                // With no parameters the whole params element is removed, so the page shows no
                // empty section; an empty list instead keeps the template parameter as it is.
                DeleteFakeNode(PARAMETERS_TAG_NAME);
                return;
            }

            bool leaveTemplateLink = false;
            foreach (ParametersInfo item in data)
            {
                ParameterDataToFile(item, leaveTemplateLink);
                leaveTemplateLink = true;
            }
        }

        /// <summary>
        /// Find and delete node by tagname
        /// </summary>
        private void DeleteFakeNode(string tagName)
        {
            // Removes only the first element with the tag; Item(0) is null when no such element
            // exists, and the call then throws.
            XmlNodeList itemsList = m_xmlDoc.GetElementsByTagName(tagName);
            XmlNode parentNode = itemsList.Item(0).ParentNode;
            XmlNode itemNode = itemsList.Item(0);
            parentNode.RemoveChild(itemNode);
        }
        
        /// <summary>
        /// Fills one param element by position. Child 0 holds the name line and child 1 the
        /// description. Child 2 has entries 0 to 4 for required, position, default value, pipeline
        /// input and globbing, and each entry's value goes in its child 1. The first parameter
        /// reuses the template element, and later ones use clones appended after it.
        /// </summary>
        private void ParameterDataToFile(ParametersInfo data , bool IsNeedNewNode)
        {
            XmlNodeList itemsList = m_xmlDoc.GetElementsByTagName(PARAMETER_TAG_NAME);
            XmlNode itemNode = itemsList.Item(0);
            XmlNode newNode;

            if (IsNeedNewNode)
            {
                // The clone copies the first parameter's already written values, so any field left
                // null below keeps that text rather than the template's.
                newNode = itemNode.Clone();
                itemsList.Item(0).ParentNode.AppendChild(newNode);
            }
            else
            {
                newNode = itemNode;
            }
            
            XmlNode toTable = newNode.ChildNodes[0];
            XmlNode paramDescription = newNode.ChildNodes[1];
            string description = string.Empty;
            if(data.Description != null)
               foreach (string desc in data.Description)
                    description += desc;

            string paramValue = string.Empty;
            if (data.ParameterValue != null)
            {
                foreach (ParameterValueInfo item in data.ParameterValue)
                    paramValue += item.Value;

                // Value pieces are joined and wrapped in angle brackets only when non-empty, e.g.
                // Name "Path" with value "string" shows "Path <string>", and with no value shows
                // "Path ".
                if (paramValue.Length > 0)
                    paramValue = "<" + paramValue + ">";
            }

            if (data.Name != null)
                toTable.InnerText = data.Name + " " + paramValue;
            paramDescription.InnerText = description;

            XmlNode requiredNode = newNode.ChildNodes[2].ChildNodes[0].ChildNodes[1];

            if (data.Required != null)
                requiredNode.InnerText = data.Required;

            XmlNode positionNode = newNode.ChildNodes[2].ChildNodes[1].ChildNodes[1];

            if (data.Position != null)
                positionNode.InnerText = data.Position;

            XmlNode defValNode = newNode.ChildNodes[2].ChildNodes[2].ChildNodes[1];

            if (data.DefaultValue != null)
                defValNode.InnerText = data.DefaultValue;
            
            XmlNode pipInputNode = newNode.ChildNodes[2].ChildNodes[3].ChildNodes[1];
            
            if (data.PipelineInput != null)
                pipInputNode.InnerText = data.PipelineInput;

            XmlNode globbingNode = newNode.ChildNodes[2].ChildNodes[4].ChildNodes[1];
            
            if (data.Globbing != null)
                globbingNode.InnerText = data.Globbing;
        }

        /// <summary>
        /// Fill Examples section (CmdHelp)
        /// </summary>
        private void FillExamplesInfo(System.Collections.Generic.IList<ExampleInfo> data)
        {
            bool leaveTemplateLink = false;
            if (data == null)
            {
                // A null list removes the exams element; an empty list leaves the template example
                // untouched.
                DeleteFakeNode(EXAMS_TAG_NAME);
                return;
            }
            foreach (ExampleInfo example in data)
            {
                // A skipped example leaves the template for the next one.
                leaveTemplateLink |= ExampleDataToFile(example, leaveTemplateLink);
            }
        }

        /// <summary>
        /// Fill examples secion(CmdHelp)
        /// </summary>

        private bool ExampleDataToFile(ExampleInfo data, bool IsNeedNewNode)
        {
            // Returns whether the example was written: false for a null entry or for any null
            // Code, Title or Remarks, so FillExamplesInfo switches to cloning only after a
            // success.
            if (data == null)
                return false;

            if (data.Code == null || data.Title == null || data.Remarks == null)
                return false;

            XmlNodeList itemsList = m_xmlDoc.GetElementsByTagName(EXAM_TAG_NAME);
            XmlNode itemNode = itemsList.Item(0);
            XmlNode newNode;

            if (IsNeedNewNode)
            {
                newNode = itemNode.Clone();
                itemsList.Item(0).ParentNode.AppendChild(newNode);
                // The copy keeps one code line as the prototype for its own lines.
                while (newNode.ChildNodes[1].ChildNodes.Count > 1)
                    newNode.ChildNodes[1].RemoveChild(newNode.ChildNodes[1].LastChild);
            }
            else
            {
                newNode = itemNode;
            }

            // Children are positional: 0 is the title, 1 holds the code lines and 2 the remarks.
            XmlNode titleNode = newNode.ChildNodes[0];
            titleNode.InnerText = data.Title;
            
            // Code goes into child 1 line by line, and the first line reuses that node's first
            // child.
            PrepareSpecExInfoValues(data.Code, newNode.ChildNodes[1]);

            XmlNode remarksNode = newNode.ChildNodes[2];
            string remarks = string.Empty;
            foreach (string desc in data.Remarks)
                remarks += desc;

            remarksNode.InnerText = remarks;
            return true;
        }

        /// <summary>
        /// Prapare values which we need fill
        /// </summary>
        private void FillSyntaxItemsToFile(System.Collections.Generic.IList<SyntaxItemInfo> info)
        {
            string dataToFile= string.Empty;
            bool IsNeedNewNode = false;
            if (info == null)
                return;
            foreach (SyntaxItemInfo item in info)
            {
                // Each syntax item becomes one line: the item name, then one bracketed entry per
                // parameter that has values. For example, Get-X with an optional Path of value
                // string gives "Get-X [-Path <string>] ", and if Path is required it gives "Get-X
                // [-Path] <string> ". Parameters with null ParameterValue are left out, and only
                // the first value of each parameter is shown.
                dataToFile = item.Name;
                foreach (ParametersInfo param in item.Parameters)
                {    
                    System.Collections.Generic.IList<ParameterValueInfo> value;

                    if (param.ParameterValue != null)
                    {
                        value = param.ParameterValue;
                        // Required is parsed with Convert.ToBoolean: null counts as false, "True"
                        // or "False" in any letter case is accepted, and any other text throws.
                        if (Convert.ToBoolean(param.Required))
                            dataToFile += " [-" + param.Name + "] " + "<" + value[0].Value + "> ";                            
                        else if (value != null)
                            dataToFile += " [-" + param.Name + " " + "<" + value[0].Value + ">] ";
                        else
                            dataToFile += " [-" + param.Name + "] ";                         
                    }                    
                }
                // Each syntax line goes into its own child of the syntax element, see
                // ElementToFileForChildTag.
                ElementToFileForChildTag(SYNTAX_TAG_NAME ,IsNeedNewNode , dataToFile);
                IsNeedNewNode = true;
                dataToFile = string.Empty;
            }
        }

        /// <summary>
        /// Fill synopsis and Syntax section
        /// </summary>
        private void ElementToFileForChildTag(string TagName, bool IsNeedNewNode, string dataToFile)
        {
            XmlNodeList ItemList = m_xmlDoc.GetElementsByTagName(TagName);
            // Unlike the other fillers, clones are appended to the tagged element itself rather
            // than its parent, and the text goes into the first child's first child.
            XmlNode ItemNode = ItemList.Item(0).FirstChild;
            XmlNode newItemNode;
            if (IsNeedNewNode)
            {
                newItemNode = ItemNode.Clone();
                ItemList.Item(0).AppendChild(newItemNode); 
            }
            else
            {
                newItemNode = ItemNode;
            }
            newItemNode.FirstChild.InnerText = dataToFile;
        }
        /// <summary>
        /// fill "details secion(CmdHelp)
        /// </summary>
        private void FillDetailsInfo(DetailsInfo info)
        {
            // Both Name and Description are needed; if either is null, the title and synopsis keep
            // their template text.
            if (info == null)
                return;
            if (info.Name == null || info.Description == null)
                return;
            EditTextValue(TITLE_TAG_NAME, info.Name);
            TextItemsToFile(SYNOPSIS_TAG_NAME, info.Description);
        }

        /// <summary>
        /// Joins type names, each followed by CRLF, e.g. types A and B give "A\r\nB\r\n". Entries
        /// whose Type.Name is null are skipped, and an empty list writes an empty string over the
        /// template text.
        /// </summary>
        private void FillInputReturnTypeValues(System.Collections.Generic.IList<InputReturnedTypeInfo> info ,string tagName)
        {
            string dataToFile = string.Empty;
            if (info == null)
                return;

            foreach (InputReturnedTypeInfo item in info)
                if (item.Type.Name != null)
                    dataToFile += item.Type.Name + LIMITER;
            
            EditTextValue(tagName, dataToFile);
        }

        /// <summary>
        /// Joins alerts with a space after each and writes them only if something besides
        /// whitespace remains, so blank alerts keep the template text.
        /// </summary>
        private void FillNotesValues(AlertSetInfo info)
        {
            if (info == null)
                return;
            string dataToFile = string.Empty;
            //the string object we take from notes(alerts ) don't have \r\n simbols... thats why 'll use space here
            //let to user split string any way he like
            foreach (string item in info.Alert)
                dataToFile += item + " ";
            
            if(dataToFile.Trim() != string.Empty)
                EditTextValue(NOTES_TAG_NAME, dataToFile);
        }

        /// <summary>
        /// Fill navigation links (CmdHelp)
        /// </summary>
        private void FillLinkValues(System.Collections.Generic.IList<NavigationLinkInfo> info)
        {
            if (info == null)
                return;

            bool leaveTemplateLink = false;
            
            foreach (NavigationLinkInfo link in info)
            {
                // Null entries are skipped and do not use up the template link, so the next real
                // link still fills it.
                if(link != null)
                {
                    AddLinkToFile(leaveTemplateLink, link.LinkText);
                    leaveTemplateLink = true;
                }
            }
        }
        /// <summary>
        /// fill section links (but we usage templates owned by other items)
        /// </summary>
        private void AddSpecLinkToFile(bool IsNeedNewNode, string dataToFile , string description)
        {
            // Unlike AddLinkToFile, this writes the description into the link's first child and
            // the link text into its second.
            XmlNodeList itemsList = m_xmlDoc.GetElementsByTagName(LINK_TAG_NAME);
            XmlNode itemNode = itemsList.Item(0);
            XmlNode newNode;

            if (IsNeedNewNode)
            {
                newNode = itemNode.Clone();
                itemsList.Item(0).ParentNode.AppendChild(newNode);
            }
            else
            {
                newNode = itemNode;
            }
            newNode.FirstChild.InnerText = description;
            newNode.ChildNodes[1].InnerText = dataToFile;
        }
        /// <summary>
        /// Fill link section
        /// </summary>
        private void AddLinkToFile(bool IsNeedNewNode, string dataToFile)
        {
            XmlNodeList itemsList = m_xmlDoc.GetElementsByTagName(LINK_TAG_NAME);
            XmlNode itemNode = itemsList.Item(0);
            XmlNode newNode;

            if (IsNeedNewNode)
            {
                newNode = itemNode.Clone();
                itemsList.Item(0).ParentNode.AppendChild(newNode);
            }
            else
            {
                newNode = itemNode;
            }

            newNode.FirstChild.InnerText = dataToFile;
        }

		#endregion

		#region Handle AboutHelp
		/// <summary>
		/// Add a line of example text to the given node
		/// </summary>
		private void AddExampleInfoToFile(bool IsNeedNewNode, string dataToFile , XmlNode parentNode)
		{
			// The parent's first child is the prototype line; for a cloned exam it is the one line
			// left after trimming.
			XmlNode itemNode = parentNode.ChildNodes[0];
			XmlNode newNode;

			if (IsNeedNewNode)
			{
				newNode = itemNode.Clone();
				parentNode.AppendChild(newNode);
			}
			else
			{
				newNode = itemNode;
			}

			newNode.FirstChild.InnerText = dataToFile;
		}
		#endregion
	}
}
