using System;
using System.Threading;
using System.Reflection;
using System.Net.Sockets;
using Racelogic.Utilities.Win;
using System.Net;
using System.Text;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenveTec.Comms;

public static class Extensions
{
    /// <summary>
    /// Enum extension to get the description from the enum value
    /// </summary>
    /// <param name="value">Enum</param>
    /// <returns>Description</returns>
    public static string Description(this Enum value)
    {
        FieldInfo field = value.GetType().GetField(value.ToString());

        // GetField returns null for a value that matches no named member, such as a combination of
        // flags.
        if (field != null)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Falls back to the enum name when there is no DescriptionAttribute or its text is
            // empty.
            return attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].Description) ? attributes[0].Description : value.ToString();
        }

        return value.ToString();
    }
}


public class RemoteConfiguration : BasePropertyChanged
{
    /// <summary>
    /// The remote configuration port, this is hardcoded into the VBOX HD2
    /// (ZENVETEC_LOGGER_PORT and ZENVETEC_LOGGER_ADDRESS point it elsewhere, e.g. at a stand-in)
    /// </summary>
    private static readonly int ServerPort = int.Parse(Environment.GetEnvironmentVariable("ZENVETEC_LOGGER_PORT") ?? "5717");
    private static readonly IPAddress ServerAddress = IPAddress.Parse(Environment.GetEnvironmentVariable("ZENVETEC_LOGGER_ADDRESS") ?? "192.168.0.1");

    private Socket Client
    {
        get;
        set;
    }

    private ManualResetEvent ConnectDone = new ManualResetEvent(false);
    private ManualResetEvent ReceiveDone = new ManualResetEvent(false);
    private ManualResetEvent SendDone = new ManualResetEvent(false);

    public RemoteConfiguration(Action<String> action)
    {
        this.action = action;
    }

    private bool waitToConnect;
    private bool ResponseReceived;
    private Action<String> action;
    private bool isBusy;

    public bool IsBusy
    {
        get
        {
            return isBusy;
        }

        set
        {
            isBusy = value;
            RaisePropertyChanged(nameof(IsBusy));
        }
    }
    public bool IsSocketOpen
    {
        get
        {
            // Socket.Connected reflects the last I/O operation, so a peer that dropped the link
            // may still read as open until the next send or receive.
            return Client != null && Client.Connected;
        }

    }
    private string Response
    {
        get;
        set;
    }

    internal void CloseSocket()
    {
        try
        {
            if (Client != null)
            {
                if (Client.Connected)
                {
                    // Shutdown runs before Disconnect and Close so that pending data is flushed
                    // and the peer sees an orderly close.
                    Client.Shutdown(SocketShutdown.Both);
                    Client.Disconnect(true);
                }

                Client.Close();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            this.action?.Invoke(ex.ToString());
        }
        finally
        {
            // Set to null even after an error, so IsSocketOpen reports false and OpenSocket builds
            // a new socket.
            Client = null;
        }
    }

    public void OpenSocket()
    {
        try
        {
            IsBusy = true;

            // Create a TCP/IP socket.
            Client = new Socket(ServerAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            IPEndPoint endPoint = new IPEndPoint(ServerAddress, ServerPort);

            // Set before BeginConnect: a refused connect can run ConnectCallback before BeginConnect
            // returns, and setting it afterwards would then keep the loop below waiting for ever.
            this.waitToConnect = true;
            Client.BeginConnect(endPoint, new AsyncCallback(ConnectCallback), Client);

            this.ConnectDone.WaitOne(5000);
            this.ConnectDone.Reset();

            // ConnectDone.WaitOne gives up after 5 seconds, but this loop keeps the caller blocked
            // until ConnectCallback clears waitToConnect, which happens on both success and
            // failure.
            while (this.waitToConnect)
            {
                Thread.Sleep(100);
            }

            this.RaisePropertyChanged(nameof(this.IsSocketOpen));
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            this.action?.Invoke(ex.ToString());
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            // Retrieve the socket from the state object.
            Socket client = (Socket)ar.AsyncState;

            // Complete the connection.
            client.EndConnect(ar);

            // Signal that the connection has been made.
            ConnectDone.Set();
            waitToConnect = false;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            this.action?.Invoke(ex.ToString());
            ConnectDone.Set();
            waitToConnect = false;
            // Clears busy state from the callback thread; OpenSocket's finally block also clears
            // it.
            IsBusy = false;
        }
    }

    internal class StateObject
    {
        // Client  socket.
        internal Socket workSocket = null;
        // Size of receive buffer.
        internal const int BufferSize = 256;
        // Receive buffer.
        internal byte[] Buffer = new byte[BufferSize];
        // Received data string.
        internal StringBuilder sb = new StringBuilder();
    }

    private void Receive(Socket client)
    {
        try
        {
            // Create the state object.
            StateObject state = new StateObject();
            state.workSocket = client;

            // Begin receiving the data from the remote device.
            client.BeginReceive(state.Buffer, 0, StateObject.BufferSize, 0,
                new AsyncCallback(ReceiveCallback), state);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            this.action?.Invoke(ex.ToString());
        }
    }

    private void ReceiveCallback(IAsyncResult ar)
    {
        try
        {
            bool endReceived = true;
            // Retrieve the state object and the client socket
            // from the asynchronous state object.
            StateObject state = (StateObject)ar.AsyncState;
            Socket client = state.workSocket;

            // Read data from the remote device.
            int bytesRead = client.EndReceive(ar);

            if (bytesRead > 0)
            {
                // There might be more data, so store the data received so far.
                state.sb.Append(Encoding.UTF8.GetString(state.Buffer, 0, bytesRead));

                // The reply is one JSON object that may come in several reads, so another
                // receive is queued until the text read so far holds the whole object.
                if (!IsWholeReply(state.sb.ToString()))
                {
                    endReceived = false;
                    // Get the rest of the data.
                    client.BeginReceive(state.Buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
            }
            else
            {
                endReceived = true;
            }

            if (endReceived)
            {
                // A reply of zero or one character is not stored, so Response stays as the empty
                // string set by SendMessage, yet ResponseReceived is still set to true.
                if (state.sb.Length > 1)
                {
                    // All the data has been read, store it as the response.
                    Response = state.sb.ToString();
                }

                ResponseReceived = true;
                // Signal that all bytes have been received.
                this.ReceiveDone.Set();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            this.action?.Invoke(ex.ToString());
            this.ReceiveDone.Set();
        }
    }

    private static bool IsWholeReply(string reply)
    {
        // Text that is not a JSON object or array is taken as it came.
        string text = reply.TrimStart();
        if (!text.StartsWith('{') && !text.StartsWith('['))
        {
            return true;
        }

        try
        {
            JToken.Parse(text);
            return true;
        }
        catch (JsonReaderException)
        {
            return false;
        }
    }

    private string GetDataToSend(ConfigurationCommand command)
    {
        // Builds the same JSON shape as RemoteConfigCommand by string concatenation, without
        // escaping the description.
        return "{\"command\": \"" + command.Description() + "\"}";
    }

    private void Send(Socket client, String data)
    {
        // Convert the string data to byte data using UTF-8 encoding.
        byte[] byteData = Encoding.UTF8.GetBytes(data);

        // Begin sending the data to the remote device.
        client.BeginSend(byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), client);
    }

    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            // Retrieve the socket from the state object.
            Socket client = (Socket)ar.AsyncState;

            // Complete sending the data to the remote device.
            client.EndSend(ar);

            // Signal that all bytes have been sent.
            this.SendDone.Set();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            this.action?.Invoke(ex.ToString());
            this.SendDone.Set();
        }
    }

    public bool SendMessage(ConfigurationCommand command, out string response, int responseTimeoutMilliseconds = 10000, string data = "")
    {
        // With no command and no raw data there is nothing to send, so this returns false without
        // touching the socket.
        if (string.IsNullOrEmpty(data) && command == ConfigurationCommand.None)
        {
            response = "";
            return false;
        }

        Response = "";
        var successful = true;

        try
        {
            IsBusy = true;
            ResponseReceived = false;
            // Clears the signal of a reply that came after an earlier call had timed out.
            this.ReceiveDone.Reset();

            // A command is serialized through RemoteConfigCommand as {"command":"<description>"};
            // raw data is sent only when the command is None.
            if (command != ConfigurationCommand.None)
            {
                this.Send(Client,JsonConvert.SerializeObject(new RemoteConfigCommand{ CommandValue = command}));
            }
            else
            {
                this.Send(Client,data);
            }

            // Wait for the data to be sent
            this.SendDone.WaitOne(5000);
            // Reset so the next call waits for its own send; a send that times out here leaves its
            // callback free to set the event later.
            this.SendDone.Reset();

            this.Receive(Client);

            // After this wait times out a receive may still be pending; it can later set
            // ResponseReceived and ReceiveDone, and the ReceiveDone.Reset at the start of the next
            // call clears that late signal.
            this.ReceiveDone.WaitOne(responseTimeoutMilliseconds);
            this.ReceiveDone.Reset();

            // Success means only that ReceiveCallback finished a read; an empty reply or a closed
            // connection also counts, while a timeout or a receive error leaves this false.
            successful = this.ResponseReceived;

            Console.WriteLine("Response received : " + Response);
        }
        catch(Exception ex)
        {
            successful = false;
            Console.WriteLine(ex.ToString());
        }
        finally
        {
            IsBusy = false;
        }

        // On failure the caller always gets an empty string, never a partial reply.
        response = successful ? Response : "";

        return successful;
    }
}

public class RemoteConfigCommand
{
    /// <summary>
    /// Kept out of the JSON; the serialized field is the lowercase command property, which holds
    /// the description text.
    /// </summary>
    [JsonIgnore] public ConfigurationCommand CommandValue { get; set; }

    public string command
    {
        get { return CommandValue.Description(); }
    }
} 

internal class RemoteConfigResponse : RemoteConfigCommand
{
    public string Reply { get; set; }
} 
