// Stand-in for the legacy SnapDrive daemon of a host: a net.tcp listener on 127.0.0.1:808 that answers the
// SDAdmin_v10 contract over the .NET message framing with the binary session encoder, upgraded to TLS with a
// certificate for localhost that it makes and adds to this user's trusted roots while it runs; a session that is
// not upgraded is closed. It keeps the autosupport requests it receives and answers SDAdminGetDisks with its host's disks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Stubs
{
    public class SnapDriveDaemon
    {
        private const string ContractNamespace = "http://tempuri.org/";

        private TcpListener listener;

        private X509Certificate2 certificate;

        public List<VDInfo> Disks
        {
            get;
        } = new List<VDInfo>();

        public List<SDAdminSendAutosupportRequest> AutosupportRequests
        {
            get;
        } = new List<SDAdminSendAutosupportRequest>();

        public void Start()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("localhost");
                request.CertificateExtensions.Add(names.Build());
                certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            }

            TrustedRoots(store => store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData)));
            listener = new TcpListener(IPAddress.Loopback, 808);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public void Stop()
        {
            listener.Stop();
            TrustedRoots(store => store.Remove(certificate));
        }

        private static void TrustedRoots(Action<X509Store> change)
        {
            using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                change(store);
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                BinaryReader reader = new BinaryReader(stream);
                BinaryWriter writer = new BinaryWriter(stream);
                MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
                BufferManager bufferManager = BufferManager.CreateBufferManager(0, int.MaxValue);
                while (true)
                {
                    switch (stream.ReadByte())
                    {
                        case 0x00:
                            reader.ReadBytes(2);
                            break;
                        case 0x01:
                        case 0x03:
                            reader.ReadByte();
                            break;
                        case 0x02:
                            reader.ReadBytes(reader.Read7BitEncodedInt());
                            break;
                        case 0x09:
                            reader.ReadBytes(reader.Read7BitEncodedInt());
                            writer.Write((byte)0x0A);
                            writer.Flush();
                            SslStream tls = new SslStream(stream);
                            tls.AuthenticateAsServer(certificate);
                            stream = tls;
                            reader = new BinaryReader(stream);
                            writer = new BinaryWriter(stream);
                            break;
                        case 0x0C:
                            if (!(stream is SslStream))
                            {
                                return;
                            }

                            writer.Write((byte)0x0B);
                            break;
                        case 0x06:
                            Message request = encoder.ReadMessage(new ArraySegment<byte>(reader.ReadBytes(reader.Read7BitEncodedInt())), bufferManager);
                            ArraySegment<byte> reply = encoder.WriteMessage(Answer(request), int.MaxValue, bufferManager);
                            writer.Write((byte)0x06);
                            writer.Write7BitEncodedInt(reply.Count);
                            writer.Write(reply.Array, reply.Offset, reply.Count);
                            break;
                        case 0x07:
                            writer.Write((byte)0x07);
                            return;
                        default:
                            return;
                    }

                    writer.Flush();
                }
            }
        }

        /// <summary>
        /// Every operation other than SDAdminSendAutosupport is read as a GetDisksRequest and
        /// answered with Disks. An autosupport request is only stored and answered with an empty
        /// SDMessage. The daemon itself instead carries out the operation each request names.
        /// </summary>
        private Message Answer(Message request)
        {
            string action = request.Headers.Action;
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            XmlDictionaryReader body = request.GetReaderAtBodyContents();
            body.ReadStartElement(operation, ContractNamespace);
            object result;
            if (operation == "SDAdminSendAutosupport")
            {
                AutosupportRequests.Add((SDAdminSendAutosupportRequest)new DataContractSerializer(typeof(SDAdminSendAutosupportRequest), "request", ContractNamespace).ReadObject(body));
                result = new SDAdminSendAutosupportResponse { Message = new SDMessage() };
            }
            else
            {
                new DataContractSerializer(typeof(GetDisksRequest), "request", ContractNamespace).ReadObject(body);
                result = new GetDisksResponse { Disks = Disks };
            }

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement(operation + "Response", ContractNamespace);
                new DataContractSerializer(result.GetType(), operation + "Result", ContractNamespace).WriteObject(writer, result);
                writer.WriteEndElement();
            }

            Message reply = Message.CreateMessage(request.Version, action + "Response", XmlReader.Create(new StringReader(xml.ToString())));
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }
    }
}
