/*
 * Implements a TCP client that exchanges framed packets with a session server. Each request class
 * builds its frame through PBEMClientPackage. Most frames are a type byte, ASCII JSON and a
 * JSON_END byte; BinaryPacket subclasses instead carry a type byte, an 8-byte length and the raw
 * payload. Connect publishes the single static socket once the connection completes. Every request
 * method then runs Send → SendCallback → Receive → ReceiveCallback, which reads the reply in
 * 1024-byte chunks, picks its type from the first byte, and hands the decoded object to the
 * caller's callback. A one-shot timer per chunk competes with ReceiveCallback for an Interlocked
 * flag, so each chunk is either processed or reported as a timeout, not both.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZenleNo
{

  /// <summary>
  /// Static client with one shared socket. Init should run first so the exception and log handlers
  /// exist; while they are null, exceptions caught in this class are dropped without any report.
  /// </summary>
  public static class PBEMClient
  {
    /// <summary>
    /// Milliseconds each pending read waits before OnTimer reports a timeout (10 000 ms = 10 s).
    /// The timer is re-armed for every chunk, so this is a limit per chunk, not per whole response.
    /// </summary>
    public const int RECEIVE_TIMEOUT = 10 * 1000;

    // ClientSocket.
    private static Socket socket;

    // call after connect or request error ( return error code of operation)
    public delegate void OnConnect(GeneralErrorCode err);
    // call when exception occur
    public delegate void OnException(Exception e);
    // call when receive response
    public delegate void OnReceive(object data, Type type);
    // call when timeout
    public delegate void OnReceiveTimeout();

    //calls for debug purpose
    public delegate void OnVerbose(string log);
    #region callbacks
    /// <summary>
    /// Set with "=" in Init, so each Init replaces any earlier handler instead of adding one.
    /// </summary>
    public static event OnException onException;
    public static event OnVerbose onVerbose;
    #endregion

    /// <summary>
    /// Replaces both handlers and hands the log callback to PBEMClientPackage, so frame building
    /// logs to the same sink as the socket code.
    /// </summary>
    public static void Init(OnException callback, OnVerbose logCallback)
    {
      onException = callback;
      onVerbose = logCallback;
      PBEMClientPackage.Init(logCallback);
    }

    /// <summary>
    /// Resolves the host, opens a TCP socket of the matching address family and starts an
    /// asynchronous connect. The callback runs later from ConnectCallback on an I/O thread. If
    /// anything throws before BeginConnect, only onException fires and the callback is never
    /// called.
    /// </summary>
    public static void Connect(String ip, int port, OnConnect callback)
    {
      try
      {
        //https://msdn.microsoft.com/en-us/library/system.net.socketpermission.aspx
        SocketPermission permission = new SocketPermission(
                NetworkAccess.Connect,
                TransportType.Tcp,
                ip,
                SocketPermission.AllPorts);
        // Demand throws when the caller lacks this permission; the catch below routes that to
        // onException.
        permission.Demand();

        IPHostEntry ipHostInfo = Dns.GetHostEntry(ip);
        // Only the first resolved address is tried. An empty list throws here and ends up in
        // onException.
        IPAddress ipAddress = ipHostInfo.AddressList[0];
        IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);
        Socket client = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        // Leaves Nagle's algorithm on, so small writes may be coalesced before sending.
        client.NoDelay = false;
        // Connect to the remote endpoint.
        ConnectState state = new ConnectState();
        state.workSocket = client;
        state.callback = callback;
        if (onVerbose != null)
        {
          onVerbose("Try connect to: " + remoteEP.ToString());
        }

        // The static socket field is not touched here; it is assigned only in ConnectCallback once
        // the attempt finishes.
        client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), state);

      }
      catch (Exception e)
      {
        if (onException != null)
          onException(e);
        //NO callback call
      }
    }

    /// <summary>
    /// Shuts down and closes the current socket. The field keeps the closed instance, so a new
    /// Connect is needed before further requests.
    /// </summary>
    public static void Disconnect()
    {
      try
      {
        if (socket != null)
        {
          // Shutdown and Disconnect are called only on a connected socket, because they throw on
          // an unconnected one; Close runs either way.
          if (socket.Connected)
          {
            socket.Shutdown(SocketShutdown.Both);
            socket.Disconnect(false);
          }
          // Release the socket.
          socket.Close();
          if (onVerbose != null)
            onVerbose("Connection ended.");
        }
      }
      catch (Exception e)
      {
        if (onException != null)
          onException(e);
      }
    }

    /// <summary>
    /// Synchronous liveness check that sends a PingRequest frame and waits for any reply. It
    /// returns true for any completed read without looking at the bytes, and false when there is no
    /// socket or the send or receive throws. It reads the same socket as the async path, so it must
    /// not run while a request is waiting for its response.
    /// </summary>
    public static bool Ping()
    {
      if (socket != null)
      {
        try
        {
          // These timeouts apply only to synchronous Send and Receive and stay set on the socket
          // afterwards; the async receive path uses its own timer instead.
          socket.SendTimeout = 1000;
          socket.ReceiveTimeout = 1000;

          socket.Send(PingRequest.GetPackage());
          // now read it back
          byte[] buffer = new byte[1024];
          // The byte count is not checked, so any completed read, whatever its length, leads to
          // true.
          socket.Receive(buffer);

          //everything ok
          return true;
        }
        catch (Exception e)
        {
          if (onException != null)
            onException(e);
        }

        //no answer from server
        return false;
      }
      else
      {
        //no connection
        return false;
      }
    }

    /// <summary>
    /// Runs when the connect attempt ends. It stores the socket in the static field first, then
    /// reports OK or INTERNAL_SERVER_ERROR through the callback passed to Connect.
    /// </summary>
    private static void ConnectCallback(IAsyncResult ar)
    {
      try
      {
        // Retrieve the socket from the state object.
        ConnectState state = (ConnectState)ar.AsyncState;
        socket = state.workSocket;
        // A failed attempt leaves Connected false; instead of calling EndConnect, which would
        // throw the socket error, this branch closes the socket, clears the field and reports the
        // failure code.
        if (!socket.Connected)
        {
          //connection failed EndConnect throws exception
          socket.Close();
          socket = null;
          if (onVerbose != null)
            onVerbose("Connection failed");
          if (state.callback != null)
            state.callback(GeneralErrorCode.INTERNAL_SERVER_ERROR);
        }
        else
        {
          // Complete the connection.
          socket.EndConnect(ar);
          if (onVerbose != null)
            onVerbose("Connected");
          if (state.callback != null)
            state.callback(GeneralErrorCode.OK);
        }
      }
      catch (Exception e)
      {
        // An exception here means the connect callback is never called.
        if (onException != null)
          onException(e);
        //NO callback call
      }
    }

    //BLOCKING: don't call Send, if another Send or Receive operation waits
    private static void Send(byte[] data, OnReceive receiveCallback, OnReceiveTimeout timeoutCallback)
    {
      // Starts an asynchronous send of one complete frame. Its completion chains straight into
      // Receive with the same callbacks, so each request ends in one receive callback, one timeout
      // callback or an exception report. With no socket it returns without calling anything.
      try
      {
        if (socket == null)
          return;
        SendState state = new SendState();
        state.workSocket = socket;
        state.receiveCallback = receiveCallback;
        state.receiveTimeoutCallback = timeoutCallback;
        if (onVerbose != null)
          onVerbose("Start send bytes: " + data.Length);
        // The SendState carries the callbacks across the async boundary to SendCallback.
        state.workSocket.BeginSend(data, 0, data.Length, 0, new AsyncCallback(SendCallback), state);
      }
      catch (Exception e)
      {
        if (onException != null)
          onException(e);
        //NO callback call
      }
    }

    /// <summary>
    /// Completes the send on the static socket field and immediately starts reading the reply with
    /// the callbacks carried in SendState.
    /// </summary>
    private static void SendCallback(IAsyncResult ar)
    {
      try
      {
        // Retrieve the socket from the state object.
        SendState state = (SendState)ar.AsyncState;
        Socket client = state.workSocket;

        // Complete sending the data to the remote device.
        socket.EndSend(ar);
        if (onVerbose != null)
          onVerbose("Send ended.");

        //receive data
        if (onVerbose != null)
          onVerbose("Start receive data.");
        // Receive reads the static field again, so the reply is read from whatever socket is
        // current at this moment.
        Receive(state.receiveCallback, state.receiveTimeoutCallback);
      }
      catch (Exception e)
      {
        if (onException != null)
          onException(e);
        //NO callback call
      }
    }

    /// <summary>
    /// Per-response state shared by ReceiveCallback and OnTimer across every chunk of one reply;
    /// the buffer is reused for each read.
    /// </summary>
    private class ReceiveState
    {
      //buffer for single read operation
      public const int BufferSize = 1024;
      /// <summary>
      /// Fixed 1024-byte read buffer; a reply longer than this arrives over several ReceiveCallback
      /// runs.
      /// </summary>
      public byte[] buffer = new byte[BufferSize];

      // Client socket.
      public Socket workSocket;
      // Deserialized data 
      public object data = null;
      // Recived data type
      public Type dataType = null;
      //process receive data
      public OnReceive receiveCallback;
      /// <summary>
      /// Called when a chunk's timer fires first or when the peer ends the stream with a zero-byte
      /// read.
      /// </summary>
      public OnReceiveTimeout receiveTimeoutCallback;
      //[data is actual and should be process] = 0, [data already taken or expired and should be declined] = 1 or 2
      public int timeoutFlag;
      //take packet after RECIEVE_TIMEOUT milisec from start retrieving
      public Timer timeoutTimer;
      /// <summary>
      /// Exactly one of jsonData and pureData is created, chosen by the type read from the first
      /// chunk's first byte.
      /// </summary>
      public StringBuilder jsonData = null;
      public MemoryStream pureData = null;
      /// <summary>
      /// Payload bytes still expected for a binary reply; decremented per chunk, and reaching 0
      /// completes the reply.
      /// </summary>
      public UInt64 binaryLength = 0;
      /// <summary>
      /// True only while the first chunk is processed, whose header (1 byte for JSON, 9 for binary)
      /// must be skipped.
      /// </summary>
      public bool firstPass = true;

      /// <summary>
      /// Zeroes all 1024 bytes before the buffer is handed to the next read.
      /// </summary>
      public void ClearBuffer()
      {
        for (int i = 0; i < BufferSize; i++)
        {
          buffer[i] = 0;
        }
      }
    }
    /// <summary>
    /// Carries the caller's callbacks from Send to SendCallback so they can be passed on to
    /// Receive.
    /// </summary>
    private class SendState
    {
      public OnReceive receiveCallback;
      public OnReceiveTimeout receiveTimeoutCallback;
      // Client socket.
      public Socket workSocket;
    }
    /// <summary>
    /// Carries the new socket and the caller's callback into ConnectCallback.
    /// </summary>
    private class ConnectState
    {
      public OnConnect callback;

      // Client socket.
      public Socket workSocket;
    }

    /// <summary>
    /// Starts reading the first chunk of a reply with a fresh ReceiveState. The timer is created
    /// only when BeginReceive has not already completed synchronously.
    /// </summary>
    private static void Receive(OnReceive receiveCallback, OnReceiveTimeout timeoutCallback)
    {
      try
      {
        if (socket == null)
          return;
        // Create the state object.
        ReceiveState state = new ReceiveState();
        state.workSocket = socket;
        state.receiveCallback = receiveCallback;
        state.receiveTimeoutCallback = timeoutCallback;
        // 0 means neither ReceiveCallback nor OnTimer has claimed this read yet.
        state.timeoutFlag = 0;

        // Begin receiving the data from the remote device.
        IAsyncResult result = socket.BeginReceive(state.buffer, 0, ReceiveState.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
        // BeginReceive may finish synchronously, in which case its callback has already run and no
        // timer is needed.
        if (!result.IsCompleted)
        {
          //recieve not completed
          state.timeoutTimer = new Timer(new TimerCallback(OnTimer), state, RECEIVE_TIMEOUT, Timeout.Infinite);
        }
      }
      catch (Exception e)
      {
        if (onException != null)
          onException(e);
        //NO callback call
      }
    }

    /// <summary>
    /// Processes one chunk and either re-arms the read or finishes the reply. JSON example: a
    /// 1500-byte frame arrives as 1024 then 476 bytes. The first pass appends 1023 chars from index
    /// 1; the second finds JSON_END at 475 and appends 475 chars, so 1498 chars are appended in all
    /// (1500 minus type and end bytes). Binary example: a payload of 2000 takes 1015 bytes from the
    /// first chunk (1024 − 9) and 985 from the second, leaving 0.
    /// </summary>
    private static void ReceiveCallback(IAsyncResult ar)
    {
      try
      {
        // Retrieve the state object and the client socket from the async state object.
        ReceiveState state = (ReceiveState)ar.AsyncState;


        // Atomically claims the chunk by moving the flag from 0 to 1. If OnTimer already set 2,
        // the timeout was reported and this chunk is dropped.
        if (Interlocked.CompareExchange(ref state.timeoutFlag, 1, 0) != 0)
        {
          //data already expires in OnTimer
          return;
        }
        // Stops the pending timer for this chunk; if it is already running, OnTimer finds the flag
        // at 1 and returns.
        if (state.timeoutTimer != null)
        {
          //we must dispose timer in waiting time!
          state.timeoutTimer.Dispose();
        }
        Socket client = state.workSocket;
        // Read data from the remote device.
        int bytesRead = client.EndReceive(ar);
        bool recieveCompleted = false;
        if (bytesRead > 0)
        {
          if (onVerbose != null)
            onVerbose("Recived bytes: " + bytesRead);
          // There might be more data, so store the data received so far.
          if (state.dataType == null)
          {
            //Begin recieve first package

            //from firs byte detect recived data type and create Object or load bytes from receive buffer in case of Binary Packet
            state.dataType = PBEMClientPackage.GetDataType(state.buffer[0]);
            if (onVerbose != null)
              onVerbose("Set recived bytes type to: " + state.dataType.ToString());
            // Binary framing applies only to types deriving from BinaryPacket; among the types
            // GetDataType returns, that is SavePacket.
            if (state.dataType.IsSubclassOf(typeof(BinaryPacket)))
            {
              // first 9 bytes from binary package
              // type(1 byte) 64 unsigned integer package length (8 bytes) 
              state.binaryLength = BitConverter.ToUInt64(state.buffer, 1);
              state.pureData = new MemoryStream();
              if (onVerbose != null)
                onVerbose("Binary package size: " + state.binaryLength);
            }
            else
            {
              state.jsonData = new StringBuilder();
            }
          }
          if (state.dataType.IsSubclassOf(typeof(BinaryPacket)))
          {
            // skip binary header on first pass
            int offset = state.firstPass ? 9 : 0;
            // Math.Max keeps the count at zero or more when a chunk holds fewer bytes than the
            // header, and Math.Min stops at the declared length, so any bytes beyond the payload
            // are ignored.
            int count = (int)Math.Min(state.binaryLength, (ulong)Math.Max(bytesRead - offset, 0));
            state.pureData.Write(state.buffer, offset, count);
            state.binaryLength -= (ulong)count;
            if (state.binaryLength == 0)
            {
              recieveCompleted = true;
            }
          }
          else
          {
            // skip type byte on first pass
            int start = state.firstPass ? 1 : 0;
            // If no JSON_END appears in this chunk, end stays at the buffer size and the whole
            // chunk is taken.
            int end = ReceiveState.BufferSize;
            for (int i = 0; i < bytesRead; i++)
            {
              // The scan starts at index 0, so a JSON_END byte at index 0 on the first pass would
              // end the reply right away.
              if (state.buffer[i] == (byte)PackageType.JSON_END)
              {
                end = i;
                recieveCompleted = true;
                break;
              }
            }
            // On the first pass both limits drop one because the type byte at index 0 is skipped.
            // Example: 30 bytes with JSON_END at 29 give min(28, 29) = 28 chars.
            int length = state.firstPass ? Math.Min(end - 1, bytesRead - 1) : Math.Min(end, bytesRead);
            state.jsonData.Append(Encoding.ASCII.GetString(state.buffer, start, length));
          }
          //get next package?
          state.firstPass = false;
          // Re-arms the read on the same state so the next chunk continues the same reply.
          if (!recieveCompleted)
          {
            //recive did not completed -- get package continiued!

            state.ClearBuffer();
            // Resetting the flag to 0 lets the next chunk's callback or timer claim it; left at 1,
            // the next ReceiveCallback would drop its chunk.
            state.timeoutFlag = 0;
            // Reads from the static field, so the next chunk comes from whatever socket is current
            // at this moment.
            IAsyncResult result = socket.BeginReceive(state.buffer, 0, ReceiveState.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
            if (!result.IsCompleted)
            {
              // start new timer to wait next packet
              state.timeoutTimer = new Timer(new TimerCallback(OnTimer), state, RECEIVE_TIMEOUT, Timeout.Infinite);
            }
          }
          //recieving completed

        }
        else if (state.receiveTimeoutCallback != null)
        {
          // A zero-byte read means the peer closed the connection; it is reported through the
          // timeout callback, not as an error.
          state.receiveTimeoutCallback();
        }
        // Runs only once the terminator or the full declared length has arrived.
        if (recieveCompleted)
        {
          //work with recived data
          if (!state.dataType.IsSubclassOf(typeof(BinaryPacket)))
          {
            if (onVerbose != null)
              onVerbose("Recieve end. Json package length: " + state.jsonData.Length);
            if (onVerbose != null)
              onVerbose("JSON: " + state.jsonData.ToString());
            // The caller gets both the object and its Type, so it can tell response kinds apart,
            // for example GeneralResponsePacket against SessionListResponse.
            state.data = JsonConvert.DeserializeObject(state.jsonData.ToString(), state.dataType);
          }
          else
          {
            // For binary packets work with recived bytes
            state.data = state.pureData.ToArray();
            // The payload has already been copied out by ToArray, so the stream can be released.
            state.pureData.Dispose();

          }
          // Runs on the I/O thread that completed the read, not on the thread that made the
          // request.
          if (state.receiveCallback != null)
            state.receiveCallback(state.data, state.dataType);
        }

      }
      catch (Exception e)
      {
        if (onException != null)
          onException(e);
        //NO callback call
      }
    }

    /// <summary>
    /// Fires once per chunk when no data came within RECEIVE_TIMEOUT. It claims the chunk by moving
    /// the flag from 0 to 2, so data that arrives later for that chunk is dropped in
    /// ReceiveCallback.
    /// </summary>
    private static void OnTimer(object timerState)
    {
      //cast state to User data
      ReceiveState state = (ReceiveState)timerState;
      // A non-zero flag means ReceiveCallback already claimed the chunk, so the timeout is not
      // reported.
      if (Interlocked.CompareExchange(ref state.timeoutFlag, 2, 0) != 0)
      {
        //both OnTimer and ReceiveCallback called and [dispose of Timer] function in ReceiveCallback has no result
        //unload data and send it to receiver --> OK
        //or
        //fine returns busy by callback
        return;
      }
      // Releases the timer after it has fired; ReceiveCallback does not dispose it because it
      // finds the flag at 2.
      state.timeoutTimer.Dispose();
      if (state.receiveTimeoutCallback != null)
        state.receiveTimeoutCallback();
    }

    #region sessions packets request
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void LoginToServer(OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // Logs the client in with fixed credentials; LoginToServerRequest sends the password as an
      // MD5 hex string, not in plain text.
      Send(LoginToServerRequest.GetPackage("game_client", "<SERVER_PASSWORD>"), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void LoginPlayerToGameServer(uint sessionCode, LoginType loginType, string login, string password, GameType gameID, byte gameVersion, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // The enum arguments are narrowed to single bytes for the wire; the password is MD5-hashed
      // inside the request class.
      Send(LoginPlayerToGameServerRequest.GetPackage(sessionCode, (byte)loginType, login, password, (byte)gameID, gameVersion), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void PlayerRegistration(uint sessionCode, LoginType loginType, string wiLogin, string login, string password, string mailAdress, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // wiLogin is stored in the request's dorvoNorLogin field; the password is hashed before
      // sending.
      Send(PlayerRegistrationRequest.GetPackage(sessionCode, (byte)loginType, wiLogin, login, password, mailAdress), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void GetSessionList(uint sessionCode, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // Only the authorization code is sent; the reply is expected to be decoded as
      // SessionListResponse.
      Send(SessionListRequest.GetPackage(sessionCode), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void GetSessionDetail(uint sessionCode, uint sessionId, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // The session id travels in the generic numericalInfo field.
      Send(DetailForSessionRequest.GetPackage(sessionCode, sessionId), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void LockSession(uint sessionCode, uint sessionId, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // Same shape as GetSessionDetail; only the type byte differs.
      Send(LockSessionRequest.GetPackage(sessionCode, sessionId), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void SendNewSession(uint sessionCode, FullSessionDetail details, string fileName, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // NewSessionPacket.GetPackage changes the caller's details object: it hashes passwordHash in
      // place and overwrites ftpLink with fileName.
      Send(NewSessionPacket.GetPackage(sessionCode, details, fileName), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void JoinSession(uint sessionCode, uint sessionId, SlotInfo slot, string fileName, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      Send(JoinSessionPacket.GetPackage(sessionCode, sessionId, slot, fileName), callback, timeoutCallback);
    }

    /// <summary>
    /// The save goes out with binary framing (type byte, 8-byte length, payload), unlike the JSON
    /// requests.
    /// </summary>
    public static void SendSave(MemoryStream data, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      Send(SavePacket.GetPackage(data), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void UpdateSession(uint sessionCode, uint sessionId, string fileName, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // The file name is sent as saveFileName together with the session id.
      Send(UpdateSessionPacket.GetPackage(sessionCode, sessionId, fileName), callback, timeoutCallback);
    }
    //BLOCKING: don't call Send, if another Send or Receive operation waits
    public static void UnLockSession(uint sessionCode, uint sessionId, OnReceive callback, OnReceiveTimeout timeoutCallback)
    {
      // Reverses LockSession using the same fields.
      Send(UnlockSessionRequest.GetPackage(sessionCode, sessionId), callback, timeoutCallback);
    }
    #endregion

  }

  /// <summary>
  /// Builds wire frames and maps packet types to and from their type byte. GetDataType and
  /// GetByteNum are mirror tables, so a new packet type has to be added to both.
  /// </summary>
  internal class PBEMClientPackage
  {

    #region callbacks
    public static event PBEMClient.OnVerbose onVerbose;
    #endregion


    /// <summary>
    /// Only sets the log sink; frame building works without it.
    /// </summary>
    public static void Init(PBEMClient.OnVerbose logCallback)
    {
      onVerbose = logCallback;
    }

    #region static


    /// <summary>
    /// Picks the framing from the runtime type: BinaryPacket subclasses get a length header,
    /// everything else gets JSON with an end marker.
    /// </summary>
    internal static byte[] GetPackage(object msg)
    {
      if (msg is BinaryPacket)
      {
        return GetPackageInternal(GetByteNum(msg.GetType()), ((BinaryPacket)msg).data);
      }
      else
      {
        return GetPackageInternal(GetByteNum(msg.GetType()), msg, (byte)PackageType.JSON_END);
      }
    }
    /// <summary>
    /// JSON frame layout is [type][ASCII JSON][end]; for example, serialized text "{}" yields 4
    /// bytes.
    /// </summary>
    private static byte[] GetPackageInternal(byte head, object data, byte end)
    {
      // EscapeNonAscii keeps every character within ASCII, so the Encoding.ASCII conversion below
      // loses nothing.
      string temp = JsonConvert.SerializeObject(data, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
      if (onVerbose != null)
        onVerbose("JSON length: " + temp.Length);
      byte[] json = Encoding.ASCII.GetBytes(temp);
      byte[] result = new byte[json.Length + 2];
      result[0] = head;
      result[result.Length - 1] = end;
      json.CopyTo(result, 1);
      return result;
    }
    /// <summary>
    /// Binary frame layout: a 100-byte payload yields 109 bytes, with bytes 1–8 holding 100 and the
    /// payload starting at index 9.
    /// </summary>
    private static byte[] GetPackageInternal(byte head, byte[] pure)
    {
      byte[] result = new byte[pure.Length + 9];
      result[0] = head;
      //package length as 64 bit unsigned integer (bytes 1 - 8)
      byte[] length = BitConverter.GetBytes((UInt64)pure.Length);
      length.CopyTo(result, 1);
      pure.CopyTo(result, 9);
      return result;
    }
    /// <summary>
    /// Maps a received type byte to the class used for deserialization; BINARY_DATA and every
    /// unlisted byte share the default.
    /// </summary>
    internal static Type GetDataType(byte type)
    {
      switch (type)
      {
        case (byte)PackageType.BINARY_DATA:
        default:
          return typeof(GeneralResponsePacket);
        case (byte)PackageType.C_LOGIN_TO_SERVER_PACKET:
          return typeof(LoginToServerRequest);
        case (byte)PackageType.C_GAME_PLAYER_AUTHORIZATE_PACKET:
          return typeof(LoginPlayerToGameServerRequest);
        case (byte)PackageType.C_GAME_PLAYER_REGISTRATION_PACKET:
          return typeof(PlayerRegistrationRequest);
        case (byte)PackageType.C_SESSION_LIST_REQUEST_PACKET:
          return typeof(SessionListRequest);
        case (byte)PackageType.R_SESSION_LIST_RESPONCE_PACKET:
          return typeof(SessionListResponse);
        case (byte)PackageType.C_SESSION_DETAIL_REQUEST_PACKET:
          return typeof(DetailForSessionRequest);
        case (byte)PackageType.R_SESSION_DETAIL_REQUEST_PACKET:
          return typeof(SessionInfoPacket);
        case (byte)PackageType.C_SESSION_NEW_PACKET:
          return typeof(NewSessionPacket);
        case (byte)PackageType.C_SESSION_LOCK_PACKET:
          return typeof(LockSessionRequest);
        case (byte)PackageType.C_SESSION_JOIN_PACKET:
          return typeof(JoinSessionPacket);
        case (byte)PackageType.C_SESSION_SAVE_PACKET:
          return typeof(SavePacket);
        case (byte)PackageType.C_PLAYER_DETAIL_REQUEST_PACKET:
          return typeof(DetailForPlayerRequest);
        case (byte)PackageType.R_PLAYER_DETAIL_INFO_PACKET:
          return typeof(FullPlayerInfo);
        case (byte)PackageType.C_SESSION_UNLOCK_PACKET:
          return typeof(UnlockSessionRequest);
        case (byte)PackageType.PING_CHECK:
          return typeof(PingRequest);
        case (byte)PackageType.C_SESSION_UPDATE_PACKET:
          return typeof(UpdateSessionPacket);
      }
    }
    /// <summary>
    /// Any type not listed falls back to BINARY_DATA, the same byte GeneralResponsePacket uses.
    /// </summary>
    internal static byte GetByteNum(Type type)
    {
      if (type == typeof(GeneralResponsePacket))
        return (byte)PackageType.BINARY_DATA;
      if (type == typeof(LoginToServerRequest))
        return (byte)PackageType.C_LOGIN_TO_SERVER_PACKET;
      if (type == typeof(LoginPlayerToGameServerRequest))
        return (byte)PackageType.C_GAME_PLAYER_AUTHORIZATE_PACKET;
      if (type == typeof(PlayerRegistrationRequest))
        return (byte)PackageType.C_GAME_PLAYER_REGISTRATION_PACKET;
      if (type == typeof(SessionListRequest))
        return (byte)PackageType.C_SESSION_LIST_REQUEST_PACKET;
      if (type == typeof(SessionListResponse))
        return (byte)PackageType.R_SESSION_LIST_RESPONCE_PACKET;
      if (type == typeof(DetailForSessionRequest))
        return (byte)PackageType.C_SESSION_DETAIL_REQUEST_PACKET;
      if (type == typeof(SessionInfoPacket))
        return (byte)PackageType.R_SESSION_DETAIL_REQUEST_PACKET;
      if (type == typeof(NewSessionPacket))
        return (byte)PackageType.C_SESSION_NEW_PACKET;
      if (type == typeof(LockSessionRequest))
        return (byte)PackageType.C_SESSION_LOCK_PACKET;
      if (type == typeof(JoinSessionPacket))
        return (byte)PackageType.C_SESSION_JOIN_PACKET;
      if (type == typeof(SavePacket))
        return (byte)PackageType.C_SESSION_SAVE_PACKET;
      if (type == typeof(DetailForPlayerRequest))
        return (byte)PackageType.C_PLAYER_DETAIL_REQUEST_PACKET;
      if (type == typeof(FullPlayerInfo))
        return (byte)PackageType.R_PLAYER_DETAIL_INFO_PACKET;
      if (type == typeof(UnlockSessionRequest))
        return (byte)PackageType.C_SESSION_UNLOCK_PACKET;
      if (type == typeof(PingRequest))
        return (byte)PackageType.PING_CHECK;
      if (type == typeof(UpdateSessionPacket))
        return (byte)PackageType.C_SESSION_UPDATE_PACKET;
      return (byte)PackageType.BINARY_DATA; // 0
    }
    /// <summary>
    /// Returns the MD5 of the ASCII bytes as 32 uppercase hex chars (16 bytes × "X2").
    /// Encoding.ASCII turns non-ASCII characters into '?' before hashing.
    /// </summary>
    internal static string MD5ToString(string password)
    {
      using (var md5 = System.Security.Cryptography.MD5.Create())
      {
        byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(password));
        var sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
          sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
      }
    }
    #endregion

  }

  #region raw packets

  /// <summary>
  /// GetPackage treats data as the bare payload; the type byte and length are added in
  /// GetPackageInternal.
  /// </summary>
  public abstract class BinaryPacket
  {
    public byte[] data;    // length 8 byte (64 unsigned integer) + [length] bytes
  }

  /// <summary>
  /// Type assumed for BINARY_DATA and any unknown first byte, so general status replies decode into
  /// it.
  /// </summary>
  public class GeneralResponsePacket
  {
    public uint messageCode; //length 4 byte
    public uint additionalInfo; //length 4 byte
    public string additionalText;

    /// <summary>
    /// Plain cast of the raw code, with no range check against the enum.
    /// </summary>
    public GeneralErrorCode MessageCode
    {
      get { return (GeneralErrorCode)messageCode; }
    }

    /// <summary>
    /// Built as a JSON frame whose type byte is BINARY_DATA, the value GetByteNum returns for this
    /// class.
    /// </summary>
    public static byte[] GetPackage(uint messageCode, uint additionalInfo)
    {
      GeneralResponsePacket str = new GeneralResponsePacket();
      str.messageCode = messageCode;
      str.additionalInfo = additionalInfo;
      return PBEMClientPackage.GetPackage(str);
    }
  }

  /// <summary>
  /// Common request shape whose subclasses reuse numericalInfo for a session id and textInfo for a
  /// login.
  /// </summary>
  public class GeneralRequestPacket
  {
    public uint authorizationCode;
    public uint numericalInfo;
    public string textInfo;
  }

  /// <summary>
  /// All fields keep their defaults, so only the type byte distinguishes the ping.
  /// </summary>
  public class PingRequest : GeneralRequestPacket
  {
    public static byte[] GetPackage()
    {
      return PBEMClientPackage.GetPackage(new PingRequest());
    }
  }

  public class LoginToServerRequest
  {
    public string userName; //max length 256
    public string passwordHash; //max length 64

    /// <summary>
    /// Only the hash of the password is stored on the request.
    /// </summary>
    public static byte[] GetPackage(string userName, string password)
    {
      LoginToServerRequest str = new LoginToServerRequest();
      str.userName = userName;
      str.passwordHash = PBEMClientPackage.MD5ToString(password);
      return PBEMClientPackage.GetPackage(str);
    }
  }

  public class LoginPlayerToGameServerRequest
  {
    public UInt32 authorizationCode; //length 4 byte
    public byte loginType; //length 1 byte
    public string playerLogin; //max length 64
    public string passwordHash; //max length 64
    public byte gameID; //length 1 byte
    public byte gameVersion; //length 1 byte

    /// <summary>
    /// The session code from an earlier login goes into authorizationCode.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode, byte loginType, string login, string password, byte gameID, byte gameVersion)
    {
      LoginPlayerToGameServerRequest str = new LoginPlayerToGameServerRequest();
      str.authorizationCode = sessionCode;
      str.loginType = loginType;
      str.playerLogin = login;
      str.passwordHash = PBEMClientPackage.MD5ToString(password);
      str.gameID = gameID;
      str.gameVersion = gameVersion;

      return PBEMClientPackage.GetPackage(str);
    }
  }
  public class PlayerRegistrationRequest
  {
    public uint authorizationCode; //length 4 byte
    public string dorvoNorLogin; //max length 64
    public string passwordHash; //max length 64
    public byte loginType; //length 1 byte
    public string playerLogin; //max length 64
    public string mailAddress; //max length 256

    /// <summary>
    /// Parameter names differ from the fields; wiLogin fills dorvoNorLogin and login fills
    /// playerLogin.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode, byte loginType, string wiLogin, string login, string password, string mailAdress)
    {
      PlayerRegistrationRequest str = new PlayerRegistrationRequest();
      str.authorizationCode = sessionCode;
      str.loginType = loginType;
      str.dorvoNorLogin = wiLogin;
      str.playerLogin = login;
      str.passwordHash = PBEMClientPackage.MD5ToString(password);
      str.mailAddress = mailAdress;

      return PBEMClientPackage.GetPackage(str);
    }
  }

  public class SessionListRequest : GeneralRequestPacket
  {
    /// <summary>
    /// Carries only the authorization code.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode)
    {
      SessionListRequest str = new SessionListRequest();
      str.authorizationCode = sessionCode;
      return PBEMClientPackage.GetPackage(str);
    }
  }
  /// <summary>
  /// Reply to SessionListRequest; GetDataType yields it for the R_SESSION_LIST_RESPONCE_PACKET
  /// byte.
  /// </summary>
  public class SessionListResponse
  {
    public uint authorizationCode; // length 4 byte
    public SessionDesc[] sessions;
  }
  public class SessionDesc
  {
    public uint sessionId; //length 4 byte
    public bool isLocked; //length 1 byte
    public string sessionName; //max length 64
    public ShortPlayerInfo creatorInfo;
    public ShortPlayerInfo currentPlayerInfo;
    public byte freeSlotCount; //length 1 byte
    public byte slotCount; //length 1 byte
    public byte sessionState; //length 1 byte

    /// <summary>
    /// Plain cast of the stored byte, with no range check.
    /// </summary>
    public SessionState SessionState
    {
      get { return (SessionState)sessionState; }
    }
    /// <summary>
    /// creatorInfo and currentPlayerInfo use ShortPlayerInfo.ToString; a null one contributes an
    /// empty string.
    /// </summary>
    public override string ToString()
    {
      return sessionName + " " + creatorInfo + " " + currentPlayerInfo + " " + freeSlotCount + " " + slotCount + " " + sessionState;
    }
  }
  /// <summary>
  /// Copies the whole stream with ToArray, independent of its current Position.
  /// </summary>
  public class SavePacket : BinaryPacket
  {
    public static byte[] GetPackage(MemoryStream str)
    {
      SavePacket pack = new SavePacket();
      pack.data = str.ToArray();
      return PBEMClientPackage.GetPackage(pack);
    }
  }

  /// <summary>
  /// Reply to a session detail request, wrapping one ShortSessionInfo.
  /// </summary>
  public class SessionInfoPacket
  {
    public uint authorizationCode; // length 4 byte
    public ShortSessionInfo sessionDetail;
  }
  #endregion

  #region aggregate types
  /// <summary>
  /// Session data shared by detail replies and, through FullSessionDetail, new-session requests.
  /// </summary>
  public class ShortSessionInfo
  {
    public uint id;// length 4 byte;
    public string name; //max length 64;
    public bool isLocked;// length 1 byte;
    public byte freeSlotCount;// length 1 byte;
    public byte slotCount;// length 1 byte;
    public ShortPlayerInfo creatorInfo;
    public ShortPlayerInfo currentPlayerInfo;
    public uint joinTime;// length 4 byte;
    public uint turnTime;// length 4 byte;
    public byte turnSkipCount;// length 1 byte;
    public byte downloadSaveLimit;// length 1 byte;
    public Int64 createTime;// length 8 byte;
    public byte state;// length 1 byte;
    public string ftpLink;// max length 256;
    public SlotInfo[] slots;

    public SessionState State
    {
      get { return (SessionState)state; }
    }
    /// <summary>
    /// Returns false as soon as any slot holds the player and true otherwise, including for an
    /// empty slots array; free slots and the lock flag are not consulted.
    /// </summary>
    public bool CanJoin(uint playerId)
    {
      //CAN JOIN
      for (int i = 0; i < slots.Length; i++)
      {
        if (slots[i].playerId == playerId) //no change needed
        {
          return false;
        }
      }
      return true;

    }
    /// <summary>
    /// True only when a current player is set and its id matches.
    /// </summary>
    public bool CanPlay(uint playerId)
    {
      return currentPlayerInfo != null && currentPlayerInfo.playerId == playerId;

    }

  }
  public class SlotInfo
  {
    public byte orderId; // length 1 byte
    public uint playerId;// length 4 byte;
    public byte state;// length 1 byte;

    /// <summary>
    /// Both directions convert through the raw state byte, so setting State updates the serialized
    /// field.
    /// </summary>
    public SlotState State
    {
      get
      {
        return (SlotState)state;
      }
      set { state = (byte)value; }
    }
  }

  /// <summary>
  /// Adds the session password, which NewSessionPacket.GetPackage hashes before sending.
  /// </summary>
  public class FullSessionDetail : ShortSessionInfo
  {
    public string passwordHash;// max length 64;			
  }
  public class NewSessionPacket
  {
    public uint authorizationCode;// length 4 byte;
    public FullSessionDetail sessionDetail;

    /// <summary>
    /// Mutates the passed details: a non-empty password is replaced by its MD5 hex, so building the
    /// packet twice hashes the hash. Null or empty passwords are left unchanged.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode, FullSessionDetail details, string fileName)
    {
      NewSessionPacket str = new NewSessionPacket();
      str.authorizationCode = sessionCode;
      if (!string.IsNullOrEmpty(details.passwordHash))
        details.passwordHash = PBEMClientPackage.MD5ToString(details.passwordHash);
      str.sessionDetail = details;
      str.sessionDetail.ftpLink = fileName;
      return PBEMClientPackage.GetPackage(str);
    }

  }
  /// <summary>
  /// Requests details of one session, with the id sent in numericalInfo.
  /// </summary>
  public class DetailForSessionRequest : GeneralRequestPacket
  {
    public static byte[] GetPackage(uint sessionCode, uint sessionId)
    {
      DetailForSessionRequest str = new DetailForSessionRequest();
      str.authorizationCode = sessionCode;
      str.numericalInfo = sessionId;
      return PBEMClientPackage.GetPackage(str);
    }
  }
  /// <summary>
  /// Same fields as DetailForSessionRequest; only its type byte differs.
  /// </summary>
  public class LockSessionRequest : GeneralRequestPacket
  {
    public static byte[] GetPackage(uint sessionCode, uint sessionId)
    {
      LockSessionRequest str = new LockSessionRequest();
      str.authorizationCode = sessionCode;
      str.numericalInfo = sessionId;
      return PBEMClientPackage.GetPackage(str);
    }

  }

  /// <summary>
  /// Player lookup by login, carried in textInfo.
  /// </summary>
  public class DetailForPlayerRequest : GeneralRequestPacket
  {
    public static byte[] GetPackage(uint sessionCode, string login)
    {
      DetailForPlayerRequest str = new DetailForPlayerRequest();
      str.authorizationCode = sessionCode;
      str.textInfo = login;
      return PBEMClientPackage.GetPackage(str);
    }
  }
  /// <summary>
  /// Used in session listings; ToString renders it as "PI: id name".
  /// </summary>
  public class ShortPlayerInfo
  {
    public uint playerId;//length 4 byte;
    public string playerName;//max length 64;
    public override string ToString()
    {
      return "PI: " + playerId + " " + playerName;
    }
  }
  /// <summary>
  /// Decoded when a reply carries the R_PLAYER_DETAIL_INFO_PACKET type byte.
  /// </summary>
  public class FullPlayerInfo
  {
    public uint id;// length 4 byte;
    public string name;// max length 64;
    public string mail;// max length 256;
    public UInt64 createDate;// length 8 byte
    public UInt64 lastActive;// length 8 byte;
    public bool[] accounts;
  }
  public class JoinSessionPacket
  {
    public uint authorizationCode;// length 4 byte;
    public uint sessionId;// length 4 byte;
    public SlotInfo slot;
    public string saveFileName; //max length 256

    /// <summary>
    /// The slot object is sent as given; nothing is validated here.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode, uint sessionId, SlotInfo slot, string saveFileName)
    {
      JoinSessionPacket str = new JoinSessionPacket();
      str.authorizationCode = sessionCode;
      str.sessionId = sessionId;
      str.slot = slot;
      str.saveFileName = saveFileName;
      return PBEMClientPackage.GetPackage(str);
    }
  }

  public class UpdateSessionPacket
  {
    public uint authorizationCode;// length 4 byte;
    public uint sessionId;// length 4 byte;
    public string saveFileName; //max length 256

    /// <summary>
    /// Sends the save file name for an existing session.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode, uint sessionId, string saveFileName)
    {
      UpdateSessionPacket str = new UpdateSessionPacket();
      str.authorizationCode = sessionCode;
      str.sessionId = sessionId;
      str.saveFileName = saveFileName;
      return PBEMClientPackage.GetPackage(str);
    }
  }

  public class UnlockSessionRequest : GeneralRequestPacket
  {
    /// <summary>
    /// Same fields as LockSessionRequest, sent under the unlock type byte.
    /// </summary>
    public static byte[] GetPackage(uint sessionCode, uint sessionId)
    {
      UnlockSessionRequest str = new UnlockSessionRequest();
      str.authorizationCode = sessionCode;
      str.numericalInfo = sessionId;
      return PBEMClientPackage.GetPackage(str);
    }
  }

  #endregion
}
