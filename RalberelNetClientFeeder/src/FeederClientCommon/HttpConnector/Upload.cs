/*
 * SOAP client for the feeder's web service. It lists client names and waiting files, fetches a
 * file as base64 text, confirms a received file with its hash, and sends a file with its name,
 * target client and hash. Every operation comes in three forms: a blocking call through Invoke,
 * and a BeginX/EndX pair that starts it with BeginInvoke and collects the outcome with EndInvoke.
 * Requests and responses use the document-literal, wrapped style. The SoapHttpClientProtocol base
 * supplies the Url, Proxy, Credentials and PreAuthenticate settings that HttpClient sets before
 * calling.
 */
namespace FeederClientCommon.HttpConnector {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="UploadSoap", Namespace="http://tempuri.org/")]
    public class Upload : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Upload() {
            // Default endpoint only. HttpClient replaces Url with the connection's ServerAddress
            // before any call.
            this.Url = "http://localhost/feeder.httpconnector/httpconnector01.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetClients", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetClients() {
            // Invoke sends the parameters in order and returns the response parts. The first part
            // holds the return value and is cast to the declared type, so a response of another
            // shape fails the cast.
            object[] results = this.Invoke("GetClients", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetClients(System.AsyncCallback callback, object asyncState) {
            // The asyncState object comes back through the IAsyncResult. EndGetClients must be
            // called with that result to get the list or the call's exception.
            return this.BeginInvoke("GetClients", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public string[] EndGetClients(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetFiles", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetFiles() {
            // HttpClient expects each entry to be a client name and a file name joined by '/'. It
            // passes the whole entry back unchanged to GetFile and DeleteFile.
            object[] results = this.Invoke("GetFiles", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetFiles(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFiles", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public string[] EndGetFiles(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFile(string filePath) {
            // Returns the file content as base64 text. HttpClient decodes it with
            // Convert.FromBase64String, so any other text fails in WriteBase64File.
            object[] results = this.Invoke("GetFile", new object[] {
                        filePath});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetFile(string filePath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetFile", new object[] {
                        filePath}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetFile(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteFile(string filePath, string hash) {
            // Confirms a download by sending the path together with the hash of the received
            // bytes. HttpClient calls this once the file is moved into place.
            this.Invoke("DeleteFile", new object[] {
                        filePath,
                        hash});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteFile(string filePath, string hash, System.AsyncCallback callback, object asyncState) {
            // Takes the same two arguments as DeleteFile. Completion and any fault surface only in
            // EndDeleteFile.
            return this.BeginInvoke("DeleteFile", new object[] {
                        filePath,
                        hash}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDeleteFile(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UploadFile", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadFile(string base64File, string fileName, string to, string hash) {
            // The argument order is content, file name, target client, hash, matching the order
            // HttpClient.UploadFile uses. The hash is the hex MD5 of the bytes before encoding.
            this.Invoke("UploadFile", new object[] {
                        base64File,
                        fileName,
                        to,
                        hash});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUploadFile(string base64File, string fileName, string to, string hash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadFile", new object[] {
                        base64File,
                        fileName,
                        to,
                        hash}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndUploadFile(System.IAsyncResult asyncResult) {
            // Void operations still need EndInvoke, so that a fault from the asynchronous call is
            // thrown to the caller.
            this.EndInvoke(asyncResult);
        }
    }
}
