/*
 * Sends an EMS autosupport message, either through a local legacy admin daemon or through the
 * storage service provider, and reports failures as an error response rather than throwing.
 * SendEmsAutosupport validates the request first. When a storage system name is given and it
 * resolves to no id or to a "Classic" mode id, the whole request goes to the legacy proxy and that
 * reply is returned. Otherwise a target storage system is chosen, the message fields are copied
 * into an internal request, and the provider's reply is translated by
 * GenerateSendEmsAutosupportResponse. Caught exceptions on both paths are turned into responses by
 * GenerateErrorResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Nsf.Common.Logging;
using SnapDrive.Nsf.Core.Storage;
using SnapDrive.Nsf.Common.Configuration;
using SnapDrive.Proxy;
using SnapDrive.Resources;

namespace SnapDrive.Nsf.Core
{
    public static class EmsAutosupportManager
    {
        /// <summary>
        /// Validation runs inside the try, so an invalid or null request comes back as an error
        /// response built from the NsfException, not as a thrown exception.
        /// </summary>
        public static SDAdminSendAutosupportResponse SendEmsAutosupport(SDAdminSendAutosupportRequest request)
        {
            SDAdminSendAutosupportResponse response = null;

            try
            {
                NsfLogger.LogBeginFunction();
				//EMS request sanity
				ValidateRequest(request);

                if(!string.IsNullOrEmpty(request.StorageSystemName))
                {
                    SDStorageSystemId storageSystemId = StorageSystemManager.GetStorageSystemId(request.StorageSystemName);

                    // An unknown name (null id) is also sent down the legacy path, so only names
                    // that resolve to a non-Classic id reach the provider code below.
                    if(storageSystemId == null || (storageSystemId != null && storageSystemId.Mode == "Classic"))
                    {
                        try
                        {
							//To generate the channelBuilder part of SD daemon to receive request at legacy..
							const string channelBuilder = "net.tcp://{0}:{1}/SnapDrive/SDAdmin/v_10";
	
							//protocol IP Port having connection information.
							using (SdChannel<SDAdmin_v10Channel> sdProxy = SdProxyFactory.GetAdminProxy("localhost", 808, channelBuilder))
							{
								// The proxy is opened to localhost on port 808 using the net.tcp
								// address format above, and the using block disposes the channel
								// once the call returns or fails.
								NsfLogger.LogInfo("Calling legacy API to send EMS Autosupport message");
								response = sdProxy.Proxy.SDAdminSendAutosupport(request);
							}//end of using block
                        }
                        catch(Exception ex)
                        {
                            NsfLogger.LogTrace("Catch a Exception when sending Ems Autosupport message to leagacy.");
                            // Legacy failures are turned into a response here and returned
                            // directly, so the outer catch blocks are not reached; the outer
                            // finally still logs the end of the function.
                            response = GenerateErrorResponse(request, ex);
                        }
                        return response;
                    }
                }
				//Form Admin Request here...
                SendEmsAutoSupportRequest sendEmsAutoSupportRequest = new SendEmsAutoSupportRequest();

                // A storage system name takes priority: when both a name and a resource are set,
                // the resource is not used to pick the target.
                if(!string.IsNullOrEmpty(request.StorageSystemName))
                {
                    sendEmsAutoSupportRequest.StorageSystem = request.StorageSystemName;
                }
                else
                {
                    List<SDStorageResource> storageResources = new List<SDStorageResource>();
                    storageResources.Add(request.StorageResource);
                    // The resource graph is built from a one-item list holding just the request's
                    // resource, then grouped by storage system.
                    ResourceGraphInfo resourceGraphInfo = ResourceGraphHelper.GetResourceGraphInfo(storageResources, false);
                    StorageSystemResourceGraphInfo storageSystemResourceGraphInfo = ResourceGraphHelper.GetResourceGraphInfoPerStorageSystem(resourceGraphInfo);

                    if(storageSystemResourceGraphInfo != null && storageSystemResourceGraphInfo.StorageSystemResourceGraph != null && storageSystemResourceGraphInfo.StorageSystemResourceGraph.Count() > 0)
                    {
                        // Only the first storage system key is used as the target, even if the
                        // graph holds more than one.
                        sendEmsAutoSupportRequest.StorageSystem = storageSystemResourceGraphInfo.StorageSystemResourceGraph.First().Key;
                    }
                    else
                    {
                        // Thrown inside the outer try, so the caller receives this as an error
                        // response through the NsfException catch below.
                        NsfException e = new NsfException(SDResources.EMS_STORAGE_SYSTEM_NOT_FOUND, SDResources.CHECK_PARAMETERS);
                        NsfLogger.LogError(e.ToString());
                        throw e;
                    }
                }

                

                sendEmsAutoSupportRequest.ApplicationVersion = request.AutosupportMessage.AppVersion;
                sendEmsAutoSupportRequest.EventSource = request.AutosupportMessage.EventSource;
                sendEmsAutoSupportRequest.EventDescription = request.AutosupportMessage.EventDesc;
                sendEmsAutoSupportRequest.EventId = request.AutosupportMessage.EventID;
                sendEmsAutoSupportRequest.Category = request.AutosupportMessage.Category;
                sendEmsAutoSupportRequest.LogLevel = request.AutosupportMessage.LogLevel;
                sendEmsAutoSupportRequest.AutoSupport = request.AutosupportMessage.MessageGenerated;
                
                // The sending host is always reported as the local machine name, not taken from
                // the request.
                sendEmsAutoSupportRequest.ComputerName = System.Environment.MachineName;
                
                SendEmsAutoSupportResponse sendEmsResponse = StorageServiceProviderFactory.EmsAsupManagementServiceProvider.SendEmsAutoSupport(sendEmsAutoSupportRequest);

                //Translate response from internal response to Api response.
                response = GenerateSendEmsAutosupportResponse(sendEmsResponse);

                NsfLogger.LogTrace(string.Format("SendEmsAutosupport: Vservser = '{0}', Response = {1}", sendEmsAutoSupportRequest.StorageSystem, sendEmsResponse.ToString()));
            }
            catch (NsfException ex)
            {
                // Both catches build the response the same way; the NsfException catch has to come
                // before the general one, because C# rejects a catch for a derived type placed
                // after its base type.
                NsfLogger.LogTrace("Catch a NsfException when sending Ems Autosupport message.");
                response = GenerateErrorResponse(request, ex);
            }
            catch(Exception ex)
            {
                NsfLogger.LogTrace("Catch a Exception when sending Ems Autosupport message.");
                response = GenerateErrorResponse(request, ex);
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }

            return response;
        }

        /// <summary>
        /// Only the error code is copied on success. For example, SDError 0 leaves Message.Message
        /// unset, while a non-zero SDError sets it to the failure text, a newline, then the
        /// provider's message.
        /// </summary>
        public static SDAdminSendAutosupportResponse GenerateSendEmsAutosupportResponse(SendEmsAutoSupportResponse sendEmsResponse)
        {
            try
            {
                NsfLogger.LogBeginFunction();

                //Initialize the variable
                SDAdminSendAutosupportResponse response = new SDAdminSendAutosupportResponse();

                response.Message = new SDMessage();

                response.Message.SDError = sendEmsResponse.Result.SDError;
                
                if (response.Message.SDError != 0)
                {
                    //Fill the remaining response elements, as per message received from next layer.
                    response.Message.Message = SDResources.SENDING_EMS_AUTOSUPPORT_FAILED + Environment.NewLine + sendEmsResponse.Result.Message;
                }

                return response;
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        public static SDAdminSendAutosupportResponse GenerateErrorResponse(SDAdminSendAutosupportRequest request, Exception ex)
        {
            try
            {
                NsfLogger.LogBeginFunction();

                SDAdminSendAutosupportResponse response = new SDAdminSendAutosupportResponse();                

                // An NsfException is assigned directly as the response message, keeping its own
                // error code and text.
                NsfException nsfEx = ex as NsfException;
                if (nsfEx != null)
                {
                    response.Message = nsfEx;
                }

                else
                {
                    response.Message = new SDMessage();
                    // Any other exception gets the fixed code 102 with a description derived from
                    // the exception; the request argument is not read.
                    response.Message.SDError = 102;
                    response.Message.Message = NsfException.GetErrorDescription(ex, false);
                }
                return response;
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Throws NsfException on invalid input; SendEmsAutosupport relies on this to stop before
        /// any proxy or provider call.
        /// </summary>
        private static void ValidateRequest(SDAdminSendAutosupportRequest request)
        {
            try
            {
                NsfLogger.LogBeginFunction();
				//Request sanity test 
                if(request == null || (request.StorageResource == null && string.IsNullOrEmpty(request.StorageSystemName)) || request.AutosupportMessage == null)
                {
                    NsfException e = new NsfException(SDResources.INVALID_EMS_AUTOSUPPORT_REQUEST, SDResources.CHECK_PARAMETERS);
                    NsfLogger.LogError(e.ToString());
                    throw e;
                }

                // When no name is given, the resource itself must carry a name. For example,
                // StorageSystemName "" with a resource whose ResourceName is "" passes the first
                // check but fails here.
                if(string.IsNullOrEmpty(request.StorageSystemName) && request.StorageResource != null && string.IsNullOrEmpty(request.StorageResource.ResourceName)) 
                {
                    NsfException e = new NsfException(SDResources.INVALID_EMS_AUTOSUPPORT_REQUEST, SDResources.CHECK_PARAMETERS);
                    NsfLogger.LogError(e.ToString());
                    throw e;
                }
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }
    }
}
