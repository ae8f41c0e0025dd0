/*
 * Runs a keyword search against the search web service asynchronously and relays the outcome as
 * events. PerformSearchAsynch points the proxy at the meta-service base URI, raises
 * onSearchStarted, builds the request and starts the call. The completion comes back through
 * searchService_SearchCompleted, which drops calls ended by CancelSearch and passes the rest to
 * onSearchCompleted.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Web.Services.Protocols;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using System.Net;


namespace PRIVITIA.Welfare.Common.Configuration
{
    public class ConfigurationSearch
    {
        public delegate void SearchStarted();
        public event SearchStarted onSearchStarted;


        public delegate void SearchCompleted(SearchCompletedEventArgs e);
        public event SearchCompleted onSearchCompleted;


        private SearchWS searchService;
        private SearchRequest searchRequest;

        public ConfigurationSearch()
        {
            searchService = new SearchWS();
            searchService.SearchCompleted += new SearchCompletedEventHandler(searchService_SearchCompleted);
        }


        void searchService_SearchCompleted(object sender, SearchCompletedEventArgs e)
        {
            // A call stopped by CancelSearch ends with a WebException whose status is
            // RequestCanceled; that outcome is dropped, so subscribers get no completion for it.
            if (e.Error != null && e.Error is WebException && ((WebException)e.Error).Status == WebExceptionStatus.RequestCanceled)
            {
                return;
            }

            onSearchCompleted(e);

        }


        void SetSearchServiceUri()
        {

            Uri uri = ConfigurationManager.MetaServiceUri;

            int pos = searchService.Url.LastIndexOf('/');                        

            searchService.Url = uri + searchService.Url.Substring(pos);

        }

        public void CancelSearch()
        {
            searchService.Abort();
        }

        public void PerformSearchAsynch(String domain, String searchKey, String treePath, bool searchGrandChildren, List<Contracts.MetaService.V1.ConfigurationValueType> typeList, SearchType searchCriteriaList)
        {
            SetSearchServiceUri();

            onSearchStarted();

            // The request culture comes from the thread's CurrentCulture, not its UI culture.
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;

            searchRequest = new SearchRequest();
            searchRequest.Domain = domain;
            searchRequest.Keyword = searchKey;
            searchRequest.Path = treePath;
            searchRequest.SearchGrandChildren = searchGrandChildren;
            searchRequest.Culture = culture.Name;
            searchRequest.TypeList = typeList.ToArray();
            searchRequest.SearchOnType = searchCriteriaList;
            searchService.SearchAsync(searchRequest);
        }
    }
}
