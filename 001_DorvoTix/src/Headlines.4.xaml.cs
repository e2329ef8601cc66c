using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvoTix.Services;
using DorvoTix.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms.Extended;
using System.Xml.Linq;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections;
using Xamarin.Forms.Internals;
using HtmlAgilityPack;
using System.Linq;

using System.Net.Http;

namespace DorvoTix 
{
    public partial class Headlines : ContentPage
    {

        public Headlines ()
		{

            InitializeComponent ();

            m_HMSysService = MDSystemService.GetInstance();

            m_HeadNotes = new ObservableCollection<Headnote>();
            // The list shows m_HeadNotes directly, so changes made to it appear on screen.
            lstHeadlines.ItemsSource = m_HeadNotes;

            m_AppProperties = Xamarin.Forms.Application.Current.Properties;

            


            //INFINITE SCROLL START

            HeadlinesItems = new InfiniteScrollCollection<Headnote>
            {
                OnLoadMore = LoadMoreHeadlines,
                OnCanLoadMore = () => CanLoadMoreHeadlines()
            };

            // The page becomes the binding context, which lets the list bind to HeadlinesItems and
            // IsFetching.
            lstHeadlines.BindingContext = this;

            //INFINITE SCROLL END


            if(AppConstants.CONST_NOTIF == "OPENED_FROM_NOTIF")
            {
                // This branch loads the article list from the temporary XML file saved for a
                // notification launch, without going to the network.
                XDocument xmlDoc = XDocument.Load(AppConstants.CONST_TEMP_DATA_ARTICLELIST_XML);

                m_HMSysService.PopulateArticleList(xmlDoc, m_HeadNotes);
                // The notification flag is reset so that later constructions load normally and do
                // not reread the temporary list.
                AppConstants.CONST_NOTIF = "";
                

            } else {
                if (AppConstants.AppFromLogin.Equals("Y"))
                {
        
                    RefreshHeadlines();
                    // The login flag is cleared so that only the first page after login forces a
                    // full refresh.
                    AppConstants.AppFromLogin = "N";
                }
                else
                {
                    if(SubjectFilterApplied == false) { 
                        FillPageBucketsForRefresh();
                    } else
                    {
                        FillHeadlinesSubjectFilter(m_SubjectFilter);
                    }

                }
            }

            // The subscription check runs on every construction, whichever loading path was taken.
            CheckSubscriptionValidity(this);
        }



        private bool CanLoadMoreHeadlines()
        {
            // More pages load only while fewer than 200 items are held and the last fetched page
            // filled all 20 rows; a shorter page means the end was reached.
            return HeadlinesItems.Count < 200 && m_HeadNotes.Count == 20;
        }


        async Task<IEnumerable<Headnote>> LoadMoreHeadlines() 
        {
            IsFetching = true;


               // The next page number comes from the items already held at 20 per page, so 40
               // items request page 3.
               int page = HeadlinesItems.Count/20;
               page = page + 1;

            if(SubjectFilterApplied == true) { 
            m_HitContent = await m_HMSysService.ApiFetchHeadlinesPageSubjectFilter(page, AppConstants.AppSoulPushCourtName, m_SubjectFilter, SortDesc);
             } else
             {

                if(CourtFilterApplied == true) { 
                 m_HitContent = await m_HMSysService.ApiFetchHeadlinesPageCourtFilter(page, AppConstants.AppSoulPushCourtName, m_FilterUserCourt, m_FilterSC, SortDesc);
                 } else
                 {

                    m_HitContent = await m_HMSysService.ApiFetchHeadlinesPage(page, AppConstants.AppSoulPushCourtName, SortDesc);

                 }
             }


            // The busy state is cleared before the result is inspected, so it ends up off on the
            // error paths and the success path alike.
            SetUIBusy(false);
            IsFetching  =    false;

            

            // The service reports failures as the sentinel strings "ERRORNET" and "ERROR" instead
            // of data. On either one the alert is shown and null is returned.
            if(m_HitContent.ToString().Equals("ERRORNET")) 
              {


                await DisplayAlert("Headlines", "No Internet", "OK");
                return null;

              }
              else
              {

                if(m_HitContent.ToString().Equals("ERROR")) 
                  {

                    await DisplayAlert("Headlines", "Server is busy. Please try again.", "OK");
                    return null;

                  }


                  ObservableCollection<Headnote> fullList = await FillPageBucketsInfinite(m_HitContent);
            
                  // This is set again because parsing awaited after the earlier reset.
                  IsFetching = false;

                  return fullList;


              }
            
        }


        private void CheckSubscriptionValidity(Headlines page)
        {

            bool fetchNewValidity = false;
            // This placeholder is replaced when the stored reminder date is read.
            DateTime daysTill = new DateTime(2000,1,1);
            if (m_AppProperties.ContainsKey("ReminderDateSub"))
            {
                daysTill = (DateTime)m_AppProperties["ReminderDateSub"];
                // A refresh is due when the stored reminder date is today or earlier, compared by
                // date only. A missing key also triggers one.
                if (daysTill.Date <= DateTime.Now.Date)
                {
                    fetchNewValidity = true;
                }

            } else
            {
                fetchNewValidity = true;
            }
           


            if (fetchNewValidity)
            {
                FetchSubscriptionValidityDays();

            }
        }



        public async Task<ObservableCollection<Headnote>> FillPageBucketsInfinite(string hitResult)
        {

            // Parsing runs on a worker task, keeping the string splitting off the calling thread.
            await Task.Run(() => {
                

                    string[] stringSeparators = new string[] { "-END_OF_RECORD-\r\n" };

                    string[] stringField = new string[] { "-END_FIELD-" };

                    string[] stringSeparator = new string[] { ":" };

                    // Records end with the marker followed by CRLF. Empty entries are dropped, so
                    // a trailing marker adds no blank record.
                    string[] arrayResultList = hitResult.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                    // The collection is cleared on every call, so it holds only the most recently
                    // parsed page. CanLoadMoreHeadlines relies on that when it checks for exactly
                    // 20.
                    m_HeadNotes.Clear();


                    for (int i = 0; i < arrayResultList.Length; i++)
                    {


                        string[] fieldList = arrayResultList[i].Split(stringField, StringSplitOptions.RemoveEmptyEntries);

                        if (fieldList.Length >= 9)
                        {


                            // The first field holds "headlineId:lfDocId". Each part must parse as
                            // a long, or Convert throws.
                            string[] stringSeq = fieldList[0].Split(stringSeparator, StringSplitOptions.RemoveEmptyEntries);

                            long headlineId = Convert.ToInt64(stringSeq[0]);
                            long lfDocId = Convert.ToInt64(stringSeq[1]);


                            Xamarin.Forms.Color color = (Xamarin.Forms.Color)ColorConverters.FromHex(fieldList[3].Trim());


                            bool shareVisible = Convert.ToBoolean(fieldList[4].Trim());
                            bool favoriteVisible = Convert.ToBoolean(fieldList[5].Trim());
                            bool fullTextVisible = Convert.ToBoolean(fieldList[6].Trim());
                            bool showInList = Convert.ToBoolean(fieldList[7].Trim());
                            string publishDate = fieldList[8].Trim();

                            // Id and publish date are joined with the same field marker the server
                            // uses, so LFDocInfo can be split back into its two parts.
                            string lfInfo = lfDocId.ToString()+"-END_FIELD-"+publishDate;



                        string dodText = fieldList[11].Trim();
                        bool dodVisible = Convert.ToBoolean(fieldList[12].Trim());


                        double fnt = m_HMSysService.CalculateFontSize();

                            string fullTextLabel = "";
                            // A positive document id means a full-text document. Otherwise the id
                            // is matched against the content-type constants, and an id that
                            // matches none leaves the label empty.
                            if(lfDocId> 0)
                            {
                                fullTextLabel = AppConstants.LABEL_FULLTEXT;
                            } else if(lfDocId == AppConstants.CONTENT_ADVT)
                            {
                                fullTextLabel = AppConstants.LABEL_ADVT;
                            } else if(lfDocId == AppConstants.CONTENT_ARTICLE)
                            {
                                fullTextLabel = AppConstants.LABEL_ARTICLE;
                            } else if(lfDocId == AppConstants.CONTENT_BAREACT)
                            {
                                fullTextLabel = AppConstants.LABEL_BAREACT;
                            } else if (lfDocId == AppConstants.CONTENT_WHATSAPP)
                            {
                                fullTextLabel = AppConstants.LABEL_WHATSAPP;
                            } else if (lfDocId == AppConstants.CONTENT_INSTALL)
                            {
                                fullTextLabel = AppConstants.LABEL_INSTALL;
                            } else if (lfDocId == AppConstants.CONTENT_OPENLINK)
                            {
                                fullTextLabel = AppConstants.LABEL_OPENLINK;
                            } else if (lfDocId == AppConstants.CONTENT_READMORE)
                            {
                                fullTextLabel = AppConstants.LABEL_READMORE;
                            }else if (lfDocId == AppConstants.CONTENT_ORDERNOW)
                            {
                                fullTextLabel = AppConstants.LABEL_ORDERNOW;
                            }else if (lfDocId == AppConstants.CONTENT_BUYNOW)
                            {
                                fullTextLabel = AppConstants.LABEL_BUYNOW;
                            }


                            if(fieldList[3].Trim()=="#FFFFFF")
                            {
                                
                                // Rows the server sends as plain white get alternating shades: odd
                                // i gets #DDE8F9 and even i gets #F3F7FD. i counts every record,
                                // including short ones, so a short record shifts the pattern.
                                if((i%2)!=0)
                                {
                                    color = (Xamarin.Forms.Color)ColorConverters.FromHex("#DDE8F9");
                                }else
                                {
                                    color = (Xamarin.Forms.Color)ColorConverters.FromHex("#F3F7FD");
                                }

                            }

                            m_HeadNotes.Add(new Headnote()
                            {

                                HeadnoteText = fieldList[1],
                                HeadlineId = headlineId,
                                LFDocId = lfDocId,
                                LFDocInfo = lfInfo,
                                BackgroundColor = color,
                                ShareVisible = shareVisible,
                                FavoriteVisible = favoriteVisible,
                                FullTextVisible = fullTextVisible,
                                ShowInList = showInList,
                                PublishDate = publishDate,
                                FullTextLabel = fullTextLabel,
                                SizeOfFont = fnt,
                                DODText = dodText,
                                DODTextVisible = dodVisible
                            });


                        } else
                        {

                            // A record with fewer than 9 fields is added as a bare entry that
                            // carries only its first field.
                            this.m_HeadNotes.Add(new Headnote("0", fieldList[0], 0,0));

                            m_Matches = 1;


                        }

                    }


                });


                return m_HeadNotes;


        }
       
       
    }
}
