/*
 * Parses XML text into simple records: generic name/value elements, localisation entries,
 * promotions, big promotions, a trailer, a title string and raw inner markup. Each static method
 * trims the input, opens its own XmlReader over a StringReader, seeks a known start element and
 * fills records by matching element names. The language, promotion and big promotion readers
 * create their list only at the first record, so they return null rather than an empty list when
 * none is found.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;


/*
 * Description: Methods to read elements from an xml.
 */
 

public class CustomXmlElement
{
	public string Name;
	public string Value;
	public string InnerXml;
};

public class LanguageEntryElement
{
	public string Language;
	public string Key;
	public string Value;
};

public class PromotionElement
{
	public string Name;
	public string Image;
	public string Tag;
	public string Url;
	public string Release;
};

public class BigPromotionElement
{
	public string Name;
	public string Image;
	public string Tag;
	public string Headline;
	public string Url;
};

/// <summary>
/// Filled by ReadTrailer; imageurl comes from the bigimageurl element.
/// </summary>
public class Trailer
{
	public string splashtext;
	public string splashimage;
	public string bigimage;
	public string imageurl;
};

public class Title
{
    public string text;
};

public class XmlReaderHelper
{
	public XmlReaderHelper()
	{
	}

	
	/// <summary>
	/// Flattens every element in document order into one list. Text goes to the most recently
	/// started element, so &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt; gives a with an empty value and
	/// b with x.
	/// </summary>
	public static List<CustomXmlElement> ReadElements(string xmlString)
	{
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.IgnoreWhitespace = true;
		settings.IgnoreComments   = true;
		
		List<CustomXmlElement> xmlElements = new List<CustomXmlElement>();

		using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim()), settings) )
		{
			// Starts as a placeholder outside the list, so text met before the first element is
			// written here and dropped.
			CustomXmlElement xmlElement = new CustomXmlElement();

			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element)
				{
					if(reader.IsStartElement())
					{
						CustomXmlElement newXmlElement = CreateXmlElement(reader.Name, string.Empty);
						xmlElements.Add (newXmlElement);
						xmlElement = newXmlElement;
					}
				}
				else if(reader.NodeType == XmlNodeType.Text)
				{
					if(xmlElement != null)
					{
						// A later text node overwrites an earlier one, as with text after a
						// child's end tag.
						xmlElement.Value = reader.Value;
					}
				}
			}
		}
		return xmlElements;
	}

	public static List<LanguageEntryElement> ReadLanguageEntries(string xmlString)
	{
		List<LanguageEntryElement> languageEntries = null;
		using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim())))
		{
			// Scanning starts after dictionary and runs to the end of the document, not only
			// through its children.
			reader.ReadToFollowing("dictionary");
			int index = -1;
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element && reader.IsStartElement() )
				{

					if(reader.Name == "languageEntry" )
					{
						LanguageEntryElement languageEntry = new LanguageEntryElement();
						if(languageEntries == null)
						{
							languageEntries = new List<LanguageEntryElement>();							
						}
						languageEntries.Add(languageEntry);
						index ++;

					}
					// These are separate ifs, not else-if: ReadElementContentAsString leaves the
					// reader on the node after the element, so when that node is the next field in
					// this order it is handled in the same pass.
					if(reader.Name == "language")
					{
						string language = reader.ReadElementContentAsString();
						// Fields go to the newest entry through index, which starts at -1 and
						// becomes 0 at the first languageEntry.
						languageEntries[index].Language = language;
					}
					if(reader.Name == "key")
					{
						string key = reader.ReadElementContentAsString();
						languageEntries[index].Key = key;
					}
					if(reader.Name == "value")
					{
						string value = reader.ReadElementContentAsString();
						languageEntries[index].Value = value;
					}
				}
			}
		}

		return languageEntries;
	}

	public static List<PromotionElement> ReadPromotionEntries(string xmlString)
	{
		List<PromotionElement> promotionEntries = null;
		using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim())))
		{
			// Same rules as ReadLanguageEntries: separate checks in the order name, image, tag,
			// url, release, each written to the newest promotion.
			reader.ReadToFollowing("promotions");
			int index = -1;
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element && reader.IsStartElement() )
				{

					if(reader.Name == "promotion" )
					{
						PromotionElement promotion = new PromotionElement();
						if(promotionEntries == null)
						{
							promotionEntries = new List<PromotionElement>();							
						}
						promotionEntries.Add(promotion);
						index ++;

					}
					if(reader.Name == "name")
					{
						string name = reader.ReadElementContentAsString();
						promotionEntries[index].Name = name;
					}
					if(reader.Name == "image")
					{
						string image = reader.ReadElementContentAsString();
						promotionEntries[index].Image = image;
					}
					if(reader.Name == "tag")
					{
						string tag = reader.ReadElementContentAsString();
						promotionEntries[index].Tag = tag;
					}

					if(reader.Name == "url")
					{
						string url = reader.ReadElementContentAsString();
						promotionEntries[index].Url = url;
					}
					if(reader.Name == "release")
					{
						string release = reader.ReadElementContentAsString();
						promotionEntries[index].Release = release;
					}
				}
			}
		}

		return promotionEntries;
	}


	public static List<BigPromotionElement> ReadBigPromotionEntries(string xmlString)
	{
		List<BigPromotionElement> bPromotionEntries = null;
		using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim())))
		{
			// Each bigpromotion's children are read through a subtree reader limited to that
			// element.
			reader.ReadToFollowing("crosspromotion");
			int index = -1;
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element && reader.IsStartElement() )
				{
					
					if(reader.Name == "bigpromotion" )
					{
						BigPromotionElement bigPromotion = new BigPromotionElement();

						if(bPromotionEntries == null)
						{
							bPromotionEntries = new List<BigPromotionElement>();
						}
						bPromotionEntries.Add(bigPromotion);
						index ++;
						
						// The subtree reader stops at the bigpromotion end tag; disposing it
						// leaves the outer reader on that end tag, so the outer loop continues
						// after it.
						using (XmlReader bigpromotionreader = reader.ReadSubtree())
						{
							while(bigpromotionreader.Read())
							{
								if(bigpromotionreader.NodeType == XmlNodeType.Element && reader.IsStartElement() )
								{								
									// Here the field checks are chained with else-if, so at most
									// one field is matched per pass.
									if(bigpromotionreader.Name == "name")
									{
										string name = reader.ReadElementContentAsString();
										bPromotionEntries[index].Name = name;
									}
									else if(bigpromotionreader.Name == "image")
									{
										string image = reader.ReadElementContentAsString();
										bPromotionEntries[index].Image = image;
									}
									else if(bigpromotionreader.Name == "tag")
									{
										string tag = reader.ReadElementContentAsString();
										bPromotionEntries[index].Tag = tag;
									}
									
									else if(bigpromotionreader.Name == "headline")
									{
										string headline = reader.ReadElementContentAsString();
										bPromotionEntries[index].Headline = headline;
									}
									else if(bigpromotionreader.Name == "url")
									{
										string url = reader.ReadElementContentAsString();
										bPromotionEntries[index].Url = url;
									}
								}
							}
						}
					}						
				}
			}
		}
		return bPromotionEntries;
	}



	public static Trailer ReadTrailer(string xmlString)
	{
		Trailer trailer = new Trailer();
		using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim())))
		{
			// Without a trailer element the returned Trailer keeps all fields null.
			if(reader.ReadToFollowing("trailer"))
			{
				XmlReader trailerReader = reader.ReadSubtree();
				while(trailerReader.Read())
				{
						// Matches on name alone; each read consumes the whole element along with
						// its text.
						if(trailerReader.Name == "splashtext")
						{
							trailer.splashtext = trailerReader.ReadElementContentAsString();			
						}
						else if(trailerReader.Name == "splashimage")
						{
							trailer.splashimage = trailerReader.ReadElementContentAsString();			
						}
						else if(trailerReader.Name == "bigimage")
						{
							trailer.bigimage = trailerReader.ReadElementContentAsString();	
						}
						else if(trailerReader.Name == "bigimageurl")
						{
							trailer.imageurl = trailerReader.ReadElementContentAsString();			
					}
				}			
			}
		}
		return trailer;
	}

    public static string ReadCrosspromotionTitle(string xmlString)
    {
        string title = String.Empty;
        using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim())))
        {
            // Lands on the title element, so the subtree's first element is title itself and the
            // loop breaks at once. Without one the reader is at end of file, with no subtree to read.
            if (!reader.ReadToFollowing("title"))
            {
                return title;
            }

            XmlReader titleReader = reader.ReadSubtree();
            while (titleReader.Read())
            {
                
                if(titleReader.NodeType == XmlNodeType.Element && titleReader.IsStartElement() )
				{
                     if (titleReader.Name == "title")
                    {
                        title = titleReader.ReadElementContentAsString();
                        break;
                    }
                }

            }
           
        }
        // Empty string when no title element exists.
        return title;
    }



    /// <summary>
    /// Returns the inner markup of the first element named parentElement, without its own tags.
    /// When none exists the reader ends at end of file and ReadInnerXml yields an empty string.
    /// </summary>
    public static string ReadSubstringFrom(string xmlString, string parentElement)
    {
		string extractedXmlSubstring;
        using (XmlReader reader = XmlReader.Create(new StringReader(xmlString.Trim())))
        {
			reader.ReadToFollowing(parentElement);	
			extractedXmlSubstring = reader.ReadInnerXml();
        }
        return extractedXmlSubstring;
    }

	private static CustomXmlElement CreateXmlElement(string name, string value)
	{
		// Value comes from the argument and InnerXml stays null.
		return new CustomXmlElement()
		{
			Name = name,
			Value= value
		};
	}
	

}
