using System;
using OpenSearch.Osdd;
using System.IO;
using OpenSearch;
using System.Collections.Generic;

namespace OpenSearch
{
    /// <summary>
    /// The RequestFactory Takes an OSDD file and instantiates the GET requests from it. 
    /// It is possible to substitute the searchTerm element of the OSDD file. 
    /// 
    /// Usage: 
    /// RequestFactory requestor = new RequestFactory("osdd");
    /// requestor.SubstituteSearchTermInTemplate("hello");
    /// Uri requestUri = requestor.GetBestTemplateMatch();
    /// </summary>
    public class RequestFactory
    {
        private OpenSearchDescriptionDocument osdd = null;
        private List<Template> availableTemplates = new List<Template>();

        public RequestFactory(string osddPath)
        {
            using (FileStream fs = new FileStream(osddPath, FileMode.Open, FileAccess.Read))
            {
                osdd = new OpenSearchDescriptionDocument(fs);

                foreach (Url url in osdd.Urls)
                {
                    availableTemplates.Add(url.Template);
                }
            }
        }

        public Uri GetBestTemplateMatch()
        {
            return availableTemplates[0].InstantiateTemplate();
        }

        public void SubstituteSearchTermInTemplate(string queryTerm)
        {
            foreach (Template template in availableTemplates)
            {
                template.SubstituteSearchTermInTemplate(queryTerm);
            }
        }
    }
}
