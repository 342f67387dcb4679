/*
 * Builds a list of content file entries by reading an XNA content project's XML with a
 * forward-only XmlReader. Each Compile element found after a Project and an ItemGroup element
 * becomes a SceneContentFile that points back to this object. Its path and extension come from the
 * Include attribute, and its name, importer, processor and parameter values come from its child
 * elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Nucleus.Editor
{
	/// <summary>
	/// Content for the Scene
	/// </summary>
	public class SceneContent
	{
	    [NSerialize]
        public List<SceneContentFile> Files { get; protected set; }
	    
	    public SceneContent(Stream xnaContentProjectStream) : this()
        {
            ReadXNAContentProject(xnaContentProjectStream);
        }

	    public SceneContent()
        {
            Files = new List<SceneContentFile>();
        }
		
		#region Load XNA Content File Stuffs
		private void ReadXNAContentProject(Stream str)
		{
			XmlReader xmlRead =  XmlReader.Create(str);

			

			while(xmlRead.Read())
			{
				if(xmlRead.NodeType == XmlNodeType.Element)
				{
					if(xmlRead.Name == "Project")
					{
						while(xmlRead.Read())
						{
							if(xmlRead.Name == "ItemGroup")
							{
								while (xmlRead.Read())
								{
									if(xmlRead.Name == "Compile")
									{
										var file = new SceneContentFile();
										file.Project = this;
										
									    string filePath = xmlRead.GetAttribute("Include");
                                        
                                        file.RelativePath = filePath;
									    file.FileExtension = Path.GetExtension(filePath);

                                        // Reads the Compile element's children until the first end
                                        // element, skipping whitespace nodes.
                                        while(xmlRead.Read() && xmlRead.NodeType != XmlNodeType.EndElement)
										{
											if(xmlRead.NodeType != XmlNodeType.Whitespace)
											{
											    string name = xmlRead.Name;
											    string val = xmlRead.ReadElementContentAsString();
												// Lowercasing is used only for matching; parameter
												// keys keep the element name's own casing.
												string lower = name.ToLower();
												if(lower == "name")
												{
													file.Name = val;
												}
												else if(lower == "importer")
												{
													file.Importer = val;
												}
												else if(lower == "processor")
												{
													file.Processor = val;
												}
                                                else if(lower.StartsWith("processorparameters_"))
												{
													if(file.ProcessorParameters == null)
                                                        file.ProcessorParameters = new Dictionary<string, string>();
													// Strips the 20-character ProcessorParameters_
													// prefix, so ProcessorParameters_ColorKeyEnabled
													// becomes key ColorKeyEnabled; Dictionary.Add throws
													// if a file repeats the same key.
													file.ProcessorParameters.Add(name.Remove(0, 20), val);
												}

                                                else if(lower.StartsWith("importerparameters_"))
                                                {
                                                    if(file.ImporterParameters == null)
                                                        file.ImporterParameters = new Dictionary<string, string>();
                                                    // Same as the processor case, with the 19-character
                                                    // ImporterParameters_ prefix.
                                                    file.ImporterParameters.Add(name.Remove(0, 19), val);
                                                }
											}
                                            

										}
										// The entry is added only after all its child elements
										// have been read.
										Files.Add(file);
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
