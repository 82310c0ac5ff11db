// Stand-in for the company's application server: serves IAppServerWcfContract on 127.0.0.1 over
// net.tcp framing (MC-NMF) with the binary session encoding, one session a connection. A
// connection idle longer than the idle time is closed, as the real server drops a session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;

using AppServerBridge.ServiceReference;

namespace AppServer
{
    public class AppServerHost : IDisposable
    {
        private const string Namespace = "http://valrevia";
        private const string FaultAction = "http://www.w3.org/2005/08/addressing/soap/fault";

        private static readonly Dictionary<string, MethodInfo> operations = typeof(IAppServerWcfContract).GetMethods()
            .ToDictionary(m => m.GetCustomAttribute<OperationContractAttribute>().Action);

        private readonly TcpListener listener;
        private readonly TimeSpan idle;
        private readonly SortedDictionary<string, object> providers = new SortedDictionary<string, object>(StringComparer.Ordinal);
        private readonly List<TcpClient> connections = new List<TcpClient>();

        /// <summary>
        /// Starts listening at once; port 0 takes a free port, which Port then gives.
        /// </summary>
        public AppServerHost(int port, TimeSpan idle)
        {
            this.idle = idle;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Application server stand-in listening on net.tcp://127.0.0.1:" + Port + "/ (idle limit " + idle.TotalSeconds + " s)");
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (connections)
                {
                    connections.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            IAppServerWcfContract session = new AppServerSession(providers);
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
            client.NoDelay = true;
            client.ReceiveTimeout = (int)idle.TotalMilliseconds;
            try
            {
                NetworkStream stream = client.GetStream();
                while (true)
                {
                    switch (stream.ReadByte())
                    {
                        case 0x00: // Version: major, minor
                            ReadBytes(stream, 2);
                            break;
                        case 0x01: // Mode
                        case 0x03: // Known encoding
                            ReadBytes(stream, 1);
                            break;
                        case 0x02: // Via
                            ReadBytes(stream, ReadSize(stream));
                            break;
                        case 0x0C: // Preamble end, answered by Preamble ack
                            stream.WriteByte(0x0B);
                            break;
                        case 0x06: // Sized envelope
                            Message request = encoder.ReadMessage(new ArraySegment<byte>(ReadBytes(stream, ReadSize(stream))), buffers);
                            ArraySegment<byte> reply = encoder.WriteMessage(Dispatch(session, request, encoder.MessageVersion), int.MaxValue, buffers);
                            stream.WriteByte(0x06);
                            WriteSize(stream, reply.Count);
                            stream.Write(reply.Array, reply.Offset, reply.Count);
                            break;
                        case 0x07: // End
                            stream.WriteByte(0x07);
                            return;
                        default: // Closed, or a record this stand-in does not take
                            return;
                    }
                }
            }
            catch (IOException ex) when ((ex.InnerException as SocketException)?.SocketErrorCode == SocketError.TimedOut)
            {
                // Idle past the limit: the session is aborted (reset), as the server drops it.
                client.LingerState = new LingerOption(true, 0);
            }
            catch (IOException)
            {
                // Dropped by the client, or by Dispose.
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine("Connection closed: " + ex.Message);
            }
            finally
            {
                client.Close();
                lock (connections)
                {
                    connections.Remove(client);
                }
            }
        }

        private static Message Dispatch(IAppServerWcfContract session, Message request, MessageVersion version)
        {
            MethodInfo operation = operations[request.Headers.Action];
            Type[] knownTypes = operation.GetCustomAttributes<ServiceKnownTypeAttribute>().Select(a => a.Type).ToArray();
            ParameterInfo[] parameters = operation.GetParameters();
            ParameterInfo[] inputs = parameters.Where(p => !p.IsOut).ToArray();
            object[] args = new object[parameters.Length];
            using (XmlDictionaryReader reader = request.GetReaderAtBodyContents())
            {
                reader.ReadStartElement(operation.Name, Namespace);
                foreach (ParameterInfo parameter in inputs)
                    args[parameter.Position] = Serializer(parameter.ParameterType, parameter.Name, knownTypes).ReadObject(reader);
            }
            Console.WriteLine(operation.Name + string.Concat(inputs.Select(p => " " + p.Name + "=" + Show(args[p.Position]))));

            Message reply;
            try
            {
                object result = operation.Invoke(session, args);
                reply = Message.CreateMessage(version, operation.GetCustomAttribute<OperationContractAttribute>().ReplyAction, new ReplyWriter(operation, knownTypes, result, args));
            }
            catch (TargetInvocationException ex)
            {
                reply = Message.CreateMessage(version, new FaultCode("Sender"), ex.InnerException.Message, FaultAction);
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        private static DataContractSerializer Serializer(Type type, string name, Type[] knownTypes)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Namespace, knownTypes);
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            return value == null ? "null" : value.ToString();
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            stream.ReadExactly(bytes);
            return bytes;
        }

        /// <summary>
        /// Sizes are 7-bit little-endian varints; a set high bit means more bytes follow.
        /// </summary>
        private static int ReadSize(Stream stream)
        {
            int size = 0;
            for (int shift = 0; ; shift += 7)
            {
                int value = ReadBytes(stream, 1)[0];
                size |= (value & 0x7F) << shift;
                if (value < 0x80)
                    return size;
            }
        }

        private static void WriteSize(Stream stream, int size)
        {
            while (size >= 0x80)
            {
                stream.WriteByte((byte)(size | 0x80));
                size >>= 7;
            }
            stream.WriteByte((byte)size);
        }

        public void Dispose()
        {
            listener.Stop();
            lock (connections)
            {
                foreach (TcpClient client in connections)
                    client.Close();
            }
        }

        /// <summary>
        /// Writes &lt;MethodResponse&gt; with &lt;MethodResult&gt; (when not void), then each ref and out
        /// parameter in order.
        /// </summary>
        private sealed class ReplyWriter : BodyWriter
        {
            private readonly MethodInfo operation;
            private readonly Type[] knownTypes;
            private readonly object result;
            private readonly object[] args;

            public ReplyWriter(MethodInfo operation, Type[] knownTypes, object result, object[] args)
                : base(true)
            {
                this.operation = operation;
                this.knownTypes = knownTypes;
                this.result = result;
                this.args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(operation.Name + "Response", Namespace);
                if (operation.ReturnType != typeof(void))
                    Serializer(operation.ReturnType, operation.Name + "Result", knownTypes).WriteObject(writer, result);
                foreach (ParameterInfo parameter in operation.GetParameters().Where(p => p.ParameterType.IsByRef))
                    Serializer(parameter.ParameterType, parameter.Name, knownTypes).WriteObject(writer, args[parameter.Position]);
                writer.WriteEndElement();
            }
        }
    }
}
