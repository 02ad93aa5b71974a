/*
 * Serves the portal's logon, logoff, user profile, password and language actions. Index either
 * sends an authenticated user to their default home page or shows the logon view, and LoginUser
 * authenticates through AuthenticationHelper and then chooses where the browser goes next. The
 * password and settings actions pass their work to WCFClient and answer with JSON built by
 * GetJson. The signed-in user is read from SessionHelper.AuthenticatedUser, which SaveLanguage
 * also updates. Exceptions are logged through Logger and turned into an error view or a false JSON
 * result.
 */
using LANDETRO.FaxMaker.Portal.UI.Other;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web.Optimization;
using System.Web.Security;
using System.Web.UI;
using System.Web.Mvc;

namespace LANDETRO.FaxMaker.Portal.UI.Controllers
{
    public class HomeController : BaseController
    {
        public ActionResult Index()
        {
            try
            {
                // A signed-in user never sees the logon page and goes straight to their default
                // home page.
                if (Request.IsAuthenticated)
                {
                    String url = Helper.GetUserDefaultHomePageUrl();
                    return Redirect(url);
                }
                // Ajax callers get a partial view so the logon form can be inserted into a page
                // that is already loaded.
                if (Request.IsAjaxRequest())
                    return PartialView("LogOn");

                return View("LogOn");
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return Error("Logon page could not be displayed.");
            }
        }

        public ActionResult LogOut()
        {
            try
            {
                // A logoff failure is only logged; the redirect to Index still happens and shows
                // the logon view if the request is no longer authenticated.
                AuthenticationHelper.LogOff();
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
            }

            return RedirectToAction("Index","Home");            
        }
                
        /// <summary>
        /// The Error view reads its message from ViewBag.ErrorDetails; Index calls this directly to
        /// show its own failure message.
        /// </summary>
        public ActionResult Error(string error)
        {
            ViewBag.ErrorDetails = error;
            return View("Error");
        }


        [Authorize]
        public ActionResult UserProfile()
        {
            try
            {
                FMPrincipalEx fmp = SessionHelper.AuthenticatedUser;

                // The user's stored language preselects the matching dropdown entry, and the
                // directory service type is looked up by the identity's Guid.
                ViewBag.Languages = GetLanguages(fmp.Language);
                ViewBag.DSType = WCFClient.GetDirectoryServiceType(fmp.FMIdentity.Guid);

                if (Request.IsAjaxRequest())
                    return PartialView(); 

                return View();                        
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                // On failure the full view is returned even for Ajax requests, and the ViewBag
                // entries above may not be set.
                return View();                               
            }                
        }

        public ActionResult SetPassword(String id, String username = "")
        {
            // The id is echoed into the form so the POST overload can send it back to the service
            // as the reset token.
            ViewBag.Id = id;
            ViewBag.Username = username;
            return View();  
        }
                
        [HttpPost]
        public JsonResult LoginUser(String uname, String pwd, Boolean rememberMe, String redirectUrl)
        {
            try
            {
                Logger.Instance.Info("LoginUser {0}", uname);

                AuthResult res = AuthenticationHelper.AuthenticateUser(uname, pwd, rememberMe);
                if (res == AuthResult.Authenticated)
                {
                    // Bundles are rebuilt for the current UI culture so localized scripts and
                    // styles match right after signing in.
                    BundleConfig.RegisterBundles(BundleTable.Bundles, Thread.CurrentThread.CurrentUICulture);

                    String url;
                    // An empty redirectUrl or one that fails IsPortalUrl falls back to the default
                    // home page, so "/Fax/Inbox" is kept but an absolute URL on another host is
                    // not.
                    if(String.IsNullOrEmpty(redirectUrl))       //normal logon page
                        url = Helper.GetUserDefaultHomePageUrl();
                    else if (IsPortalUrl(redirectUrl))          //session expired logon
                        url = redirectUrl;
                    else
                        url = Helper.GetUserDefaultHomePageUrl();

                    return GetJson(true, new { defaultUrl = url }); 
                }
                else
                {
                    Logger.Instance.WarnFormat("Authentication failed for user {0}", uname);
                    // The failing AuthResult goes to the client so it can show the reason;
                    // exceptions are reported as InvalidCredentials.
                    return GetJson(false, res);    
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, AuthResult.InvalidCredentials);
            }            
        }        
                
        [HttpPost]
        public JsonResult ForgotPassword(String uname)
        {
            // An empty name is rejected without calling the service; otherwise the service's
            // result is returned as-is.
            if (String.IsNullOrEmpty(uname))
                return GetJson(false);

            Boolean res = WCFClient.ResetPasswordByMail(uname);
            return GetJson(res);  
        }

        [HttpPost]
        public JsonResult SetPassword(String id, String uname, String password)
        {
            // All three values must be present before the service is called.
            if (String.IsNullOrEmpty(uname))
                return GetJson(false);

            if (String.IsNullOrEmpty(id))
                return GetJson(false);

            if (String.IsNullOrEmpty(password))
                return GetJson(false);

            Boolean res = WCFClient.SetPasswordBytoken(uname, id, password);
            return GetJson(res);           
        }

        [HttpPost]
        public JsonResult SaveLanguage(String cultureName)
        {
            try
            {
                // The culture must match a known culture name exactly, but only its two-letter ISO
                // language is saved, so "de-DE" is stored as "de".
                var cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures);
                var cultureInfo = cultures.Where(x => x.Name == cultureName).FirstOrDefault();
                if (cultureInfo == null)
                {
                    return GetJson(false, "Language does not exist.");
                }

                var settings = GetUserSettings();
                settings.Language = cultureInfo.TwoLetterISOLanguageName;
                Boolean res = SaveUserSettings(settings);                

                // Bundles and the session identity change only after the save succeeds, so they
                // never get ahead of the stored settings.
                if (res)
                {
                    var newCultureInfo = new System.Globalization.CultureInfo(settings.Language);
                    BundleConfig.RegisterBundles(BundleTable.Bundles, newCultureInfo);    //Update Bundles Culture
                    SessionHelper.AuthenticatedUser.Language = settings.Language;         //Update Identity Language
                }                
                return GetJson(res); 
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);
                return GetJson(false, "Language cannot be updated.");
            }                            
        }

        [Authorize]
        [HttpPost]
        public JsonResult ChangePassword(String oldPassword, String newPassword)
        {
            if (String.IsNullOrEmpty(oldPassword) || String.IsNullOrEmpty(newPassword))
                return GetJson(false, "AllRequired");  

            // The old password is checked against the copy held in the session, and a mismatch is
            // rejected without calling the service.
            if(oldPassword != SessionHelper.AuthenticatedUser.Password)
                return GetJson(false, "OldPasswordInvalid");

            try
            {
                Boolean res = WCFClient.ResetPassword(SessionHelper.AuthenticatedUser.Username, oldPassword, newPassword);
                if (res)
                {
                    // After a successful change the user is logged off and must sign in again with
                    // the new password.
                    AuthenticationHelper.LogOff();
                    return GetJson(true);                     
                }
                else
                {
                    return GetJson(false, "PasswordNotComplexEnough");  
                }                    
            }
            catch (Exception exc)
            {
                Logger.Instance.Error("Home::ChangePassword ", exc);
                return GetJson(false, "ChangePwdFailed");  
            }                        
        }

        //HELPERS

        private bool IsPortalUrl(String url)
        {
            if (Url.IsLocalUrl(url))
                return true;

            Uri target;
            return Uri.TryCreate(url, UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && Request.Url != null
                && String.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        private LANDETRO.FaxMaker.Settings.UserSettings GetUserSettings()
        {
            var us = WCFClient.GetUserSettings(SessionHelper.AuthenticatedUser.FMIdentity.Guid);
            // When the user has no stored settings, a new object keyed to their Guid is returned
            // so that saving it creates them.
            if (us == null)
            {
                us = new LANDETRO.FaxMaker.Settings.UserSettings();
                us.ObjectId = SessionHelper.AuthenticatedUser.FMIdentity.Guid;
            }
            return us;            
        }

        private bool SaveUserSettings(LANDETRO.FaxMaker.Settings.UserSettings userSettings)
        {            
            bool success = false;
            // A null argument yields false without calling the service.
            if (userSettings != null)
            {
               success = WCFClient.SaveUserSettings(userSettings);
            }
            return success;
        }      

        private IEnumerable<SelectListItem> GetLanguages(String selectedValue = null)
        {
            try
            {
                // Offers four fixed languages with localized labels and marks selectedValue as
                // selected.
                DropDownList ddl = new DropDownList();

                ddl.Add("en", Localization.UserProfileStrings.LanguageEnglish);
                ddl.Add("es", Localization.UserProfileStrings.LanguageSpanish);
                ddl.Add("de", Localization.UserProfileStrings.LanguageGerman);
                ddl.Add("it", Localization.UserProfileStrings.LanguageItalian);                
                ddl.SetSelectedItem(selectedValue);

                return ddl.Items;
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(exc);

                // On failure the list falls back to a single "None" entry with an empty value.
                DropDownList ddl = new DropDownList();
                ddl.Add(String.Empty, "None", true);
                return ddl.Items;
            }
        }        
    }
}
