/*
 * Wraps an HTML node tree so it can be queried with XPath. CreateNavigator builds a navigator over
 * Root, and each query method runs an expression on a fresh navigator and wraps the hits in
 * XPathResult or XPathResultList. GetElementById, GetElementsByTagName and GetElementsByClassName
 * only build an XPath string and pass it to SelectSingleNode or SelectNodes. The nested
 * HtmlNavigatorTests class builds a small sample tree, sets it as Root and prints the results of a
 * series of queries, first from the document root and then relative to one element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
namespace Xceed.Document.NET
{
	internal class HtmlDocument : IXPathNavigable
	{
		/// <summary>
		/// Root may be null, and queries then run against a navigator over an empty text node.
		/// </summary>
		internal HtmlNode Root { get; set; }

		// Create XPath navigator from root node
		public XPathNavigator CreateNavigator()
		{
			// A null Root falls back to a navigator over an empty text node with no parent, so
			// callers always receive a navigator rather than null.
			return Root?.CreateNavigator() ?? new HtmlNodeXPathNavigator(new HtmlText("", null));
		}

		// Select nodes using XPath - returns our custom wrapper
		public XPathResultList SelectNodes(string xpath)
		{
			// A new navigator per call means separate queries share no cursor position.
			var nav = CreateNavigator();
			// Select compiles the expression on each call, and a malformed expression makes it
			// throw XPathException.
			var result = nav.Select(xpath);
			// XPathResultList reads the whole iterator at this point, so the list holds all
			// matches at once.
			return new XPathResultList(result);
		}

		// Select single node using XPath
		public XPathResult SelectSingleNode(string xpath)
		{
			var nav = CreateNavigator();
			
			// SelectSingleNode yields the first match in document order, or null when nothing
			// matches, and that null is passed on to the caller.
			var result = nav.SelectSingleNode(xpath);
			return result != null ? new XPathResult(result) : null;
		}

		// Get element by ID
		public XPathResult GetElementById(string id)
		{
			return SelectSingleNode($"//*[@id='{id}']");
		}

		// Get elements by tag name
		public XPathResultList GetElementsByTagName(string tagName)
		{
			// tagName becomes a path step, so "li" gives //li, which matches every li element at
			// any depth.
			return SelectNodes($"//{tagName}");
		}

		// Get elements by class name
		public XPathResultList GetElementsByClassName(string className)
		{
			// contains does substring matching on the whole class attribute, so "container"
			// matches class "container primary". It also matches any class value that merely
			// contains that text.
			return SelectNodes($"//*[contains(@class, '{className}')]");
		}

		// Sample usage of XPath queries on a test document
		internal class HtmlNavigatorTests
		{
			/// <summary>
			/// Builds the document once and runs the root queries before the relative ones on the
			/// same tree.
			/// </summary>
			internal static void Test()
			{
				// Create sample HTML document
				var document = CreateSampleDocument();

				// Example 1: Using HtmlNavigator from document root
				QueryFromDocumentRoot(document);

				// Example 2: Using HtmlNavigator from specific node
				QueryFromSpecificNode(document);

				System.Console.WriteLine("All examples completed successfully!");
			}

			private static HtmlDocument CreateSampleDocument()
			{
				System.Console.WriteLine("=== Creating Sample HTML Document ===");

				// Nodes are linked in two ways below. The first group adds each child and sets its
				// Parent by hand, while later ones pass the parent to the HtmlTag or HtmlText
				// constructor and add the child to the Children list separately.
				var document = new HtmlDocument();
				
				// Create DOM structure
				var html = new HtmlTag("html", null, null);
				var head = new HtmlTag("head", null, null);
				var body = new HtmlTag("body", null, null);
				var header = new HtmlTag("header", null, null);
				var mainContent = new HtmlTag("div", null, null);
				var footer = new HtmlTag("footer", null, null);
				
				html.Children.Add(head);
				head.Parent = html;
				html.Children.Add(body);
				body.Parent = html;
				
				body.Children.Add(header);
				header.Parent = body;
				body.Children.Add(mainContent);
				mainContent.Parent = body;
				body.Children.Add(footer);
				footer.Parent = body;
				
				// Add header content
				var headerTitle = new HtmlTag("h1", null, null);
				var titleText = new HtmlText("Welcome to My Website", null);
				headerTitle.Children.Add(titleText);
				titleText.Parent = headerTitle;
				header.Children.Add(headerTitle);
				headerTitle.Parent = header;
				
				// Add main content
				var article = new HtmlTag("article", null, mainContent);
				var section1 = new HtmlTag("section", null, article);
				var section2 = new HtmlTag("section", null, article);
				
				mainContent.Children.Add(article);
				article.Children.Add(section1);
				article.Children.Add(section2);
				
				var paragraph1 = new HtmlTag("p", null, section1);
				paragraph1.Children.Add(new HtmlText("This is the first paragraph.", paragraph1));
				
				var paragraph2 = new HtmlTag("p", null, null);
				paragraph2.Children.Add(new HtmlText("This is the second paragraph with ", paragraph2));
				var strongTag = new HtmlTag("strong", null, paragraph2);
				strongTag.Children.Add(new HtmlText("bold text", strongTag));
				paragraph2.Children.Add(strongTag);
				paragraph2.Children.Add(new HtmlText(" and more content.", paragraph2));
				
				section1.Children.Add(paragraph1);
				section2.Children.Add(paragraph2);
				
				// Add an unordered list to the second section
				var ul = new HtmlTag("ul", null, null);
				var li1 = new HtmlTag("li", null, ul);
				var li2 = new HtmlTag("li", null, ul);
				var li3 = new HtmlTag("li", null, ul);
				
				li1.Children.Add(new HtmlText("First item", li1));
				li2.Children.Add(new HtmlText("Second item", li2));
				li3.Children.Add(new HtmlText("Third item", li3));
				
				ul.Children.Add(li1);
				ul.Children.Add(li2);
				ul.Children.Add(li3);
				
				section2.Children.Add(ul);
				
				// Add CSS attributes
				mainContent.InheritedAttributes = new Dictionary<string, Dictionary<string, string>>
				{
					["id"] = new Dictionary<string, string> { ["value"] = "main-content" },
					["class"] = new Dictionary<string, string> { ["value"] = "container primary" },
					["style"] = new Dictionary<string, string> 
					{ 
						["color"] = "blue",
						["font-size"] = "14px"
					}
				};

				// section1 gets its style through NonInheritedAttributes, while mainContent's id,
				// class and style go through InheritedAttributes. Each attribute maps to a
				// dictionary of named values, with id and class stored under the key "value".
				section1.NonInheritedAttributes = new Dictionary<string, Dictionary<string, string>>
				{
					["style"] = new Dictionary<string, string> 
					{
						["border"] = "1px solid #ccc",
						["margin"] = "10px"
					}
				};
				
				// Set root
				document.Root = html;

				System.Console.WriteLine("Sample document created with:");
				System.Console.WriteLine(" - HTML structure with head and body");
				System.Console.WriteLine(" - Header with H1 tag");
				System.Console.WriteLine(" - Main content div with ID and class");
				System.Console.WriteLine(" - Multiple sections and paragraphs");
				System.Console.WriteLine(" - Unordered list with 3 items");
				System.Console.WriteLine(" - CSS attributes with inheritance\n");

				// The returned document already has Root set to the html tag, which both query
				// methods need.
				return document;
			}

			private static void QueryFromDocumentRoot(HtmlDocument document)
			{
				System.Console.WriteLine("=== XPath Queries from Document Root ===");
				
				// 1. Select all paragraphs
				var paragraphs = document.SelectNodes("//p");
				// The sample tree holds two p elements, one in each section.
				System.Console.WriteLine($"Found {paragraphs.Count} paragraph(s):");
				foreach (var p in paragraphs)
				{
					System.Console.WriteLine($"  - {p.InnerText.Trim()}");
				}
				
				// 2. Get element by ID
				var mainContent = document.GetElementById("main-content");
				// GetElementById returns null rather than throwing when no element matches, which
				// is why this check is needed.
				if (mainContent != null)
				{
					System.Console.WriteLine($"\nFound element with ID 'main-content': {mainContent.Name}");
					System.Console.WriteLine($"Class attribute: {mainContent.GetAttribute("class")}");
				}
				
				// 3. Get elements by class name
				var containers = document.GetElementsByClassName("container");
				System.Console.WriteLine($"\nFound {containers.Count} element(s) with class 'container':");
				foreach (var container in containers)
				{
					System.Console.WriteLine($"  - {container.Name} with classes: {container.GetAttribute("class")}");
				}
				
				// 4. Select li items
				var listItems = document.SelectNodes("//li");
				System.Console.WriteLine($"\nFound {listItems.Count} list item(s):");
				foreach (var li in listItems)
				{
					System.Console.WriteLine($"  - {li.InnerText}");
				}

				// 5. Select paragraphs inside sections
				var sectionParagraphs = document.SelectNodes("//section/p");
				// //section/p requires p to be a direct child of a section, and both sample
				// paragraphs are.
				System.Console.WriteLine($"\nFound {sectionParagraphs.Count} paragraph(s) inside sections:");
				foreach (var p in sectionParagraphs)
				{
					System.Console.WriteLine($"  - {p.InnerText}");
				}

				// 6. Get attributes from main content
				var mainContentElement = document.SelectSingleNode("//div[@id='main-content']");
				// This is the same element that GetElementById found above, selected here with an
				// explicit tag and predicate. GetAttributes lists whatever attributes the
				// navigator exposes for it.
				if (mainContentElement != null)
				{
					var attributes = mainContentElement.GetAttributes();
					System.Console.WriteLine("\nAttributes of main content div:");
					foreach (var attr in attributes)
					{
						System.Console.WriteLine($"  - {attr.Key}: {attr.Value}");
					}
				}
				System.Console.WriteLine();
			}

			private static void QueryFromSpecificNode(HtmlDocument document)
			{
				System.Console.WriteLine("=== XPath Queries from Specific Node ===");
				
				// Find the main content div as our starting context
				var mainContent = document.SelectSingleNode("//div[@id='main-content']");
				// The relative queries that follow need this element as their context, so the
				// method stops early without it.
				if (mainContent == null)
				{
					System.Console.WriteLine("Main content not found!");
					return;
				}
				
				System.Console.WriteLine($"Starting from: {mainContent.Name} (ID: {mainContent.GetAttribute("id")})");
				
				// 1. Select direct child elements only
				var childElements = mainContent.Select("./article");
				// ./article matches only article elements directly under the div, and there is one
				// in the sample tree.
				System.Console.WriteLine($"\nFound {childElements.Count} direct child article(s):");
				foreach (var child in childElements)
				{
					System.Console.WriteLine($"  - {child.Name}");
				}
				
				// 2. Select nested sections
				var sections = mainContent.Select(".//section");
				// .//section searches the descendants of the div rather than the whole document,
				// which finds the two sections inside article.
				System.Console.WriteLine($"\nFound {sections.Count} section(s) within main content:");
				foreach (var section in sections)
				{
					System.Console.WriteLine($"  - {section.Name}");
					
					// Get children of each section
					var sectionChildren = section.GetChildElements().ToList();
					System.Console.WriteLine($"    Contains {sectionChildren.Count} child elements:");
					foreach (var child in sectionChildren)
					{
						System.Console.WriteLine($"    - {child.Name}: {child.InnerText.Trim()}");
					}
				}
				
				// 3. Select paragraphs only within this context
				var contextParagraphs = mainContent.Select(".//section/p");
				System.Console.WriteLine($"\nFound {contextParagraphs.Count} paragraph(s) in sections within main content:");
				foreach (var p in contextParagraphs)
				{
					System.Console.WriteLine($"  - {p.InnerText}");
				}
				
				// 4. Demonstrate navigation from this context
				System.Console.WriteLine("\nNavigating child elements of main content:");
				// Walks two levels: the div's element children, then each one's element children.
				// In the sample this prints article and then its two sections.
				foreach (var directChild in mainContent.GetChildElements())
				{
					System.Console.WriteLine($"  - Direct child: {directChild.Name}");
					var directChildChildren = directChild.GetChildElements();
					foreach (var child in directChildChildren)
					{
						System.Console.WriteLine($"    - Child of {directChild.Name}: {child.Name}");
					}
				}
				System.Console.WriteLine();
			}
		}
	
	}
}
