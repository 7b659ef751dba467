using System;
using System.Collections.Generic;
using Melsarex;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.Drawing;

namespace Melsarex.Common
{
  public sealed class ClientController
  {
    #region members & properties

    public int JumpStrengthThreshold { get; set; }

    /// <summary>
    /// Constant value defining the threshold on pixel movement that breaks the warp.
    /// </summary>
    private const int WARPING_BREAK_THRESHOLD = 30; // arbitrarily

    /// <summary>
    /// Position to keep the mouse at.
    /// </summary>
    /// <value>
    /// Position to keep the mouse at.
    /// </value>
    private Point m_referencePoint;
    public void ReferencePointReset()
    {
      m_referencePoint = new Point(250, 250);
    }

    /// <summary>
    /// Sets the reference point.
    /// </summary>
    /// <value>
    /// The point where the local mouse has to be warped to in order to avoid delta explosion.
    /// </value>
    public void ReferencePointUpdate(Point pt)
    {
      m_referencePoint = pt;
    }

    /// <summary>
    /// True while the initial high deltas after entering the remote are discarded.
    /// </summary>
    private bool m_discard_initial_high_deltas;
    private bool m_isUserAtRemote;

    /// <summary>
    /// detects when the user left the hand gesture
    /// </summary>
    private bool m_flag_monitoringLeave;

    private bool IsUserAtRemote {
      get {
        return m_isUserAtRemote;
      }
      set {
        // set mousehook's flag to true as well
        m_mousehook.DoFilterInput = value;
        m_isUserAtRemote = value;
      }
    }

    public bool UseJumpGesture
    {
      get;
      set;
    }
    public System.Drawing.Rectangle AppScreenDimensions
    {
      get;
      set;
    }

    /// <summary>
    /// last known local mouse x position
    /// </summary>
    private int m_LocalMouseXPos;
    /// <summary>
    /// last known change in mouse y
    /// </summary>
    private int m_LocalMouseDy;

    #endregion
    #region events

    public event UserEnteredRemote_EventHandler OnUserEnteredRemote;
    public delegate void UserEnteredRemote_EventHandler(object sender, EventArgs e);
    public event UserLeftRemote_EventHandler OnUserLeftRemote;
    public delegate void UserLeftRemote_EventHandler(object sender, EventArgs e);

    public event Melsarex.SkypeEventHandler OnSessionStop;
    public event Melsarex.SkypeEventHandler OnSessionStart;
    public event Melsarex.SkypeEventHandler OnSessionFull;
    public event Melsarex.SkypeEventHandler OnConnectionAcknowledged;
    public event Melsarex.SkypeEventHandler OnUserJoinRequest;
    public event Melsarex.SkypeEventHandler OnUserRemovedFromSession;
    public event Melsarex.SkypeEventHandler OnUserlistReceived;
    public event Melsarex.SkypeEventHandler OnSessionTopic;
    public event Melsarex.SkypeEventHandler OnLabelRequest;
    public event Melsarex.SkypeEventHandler OnColorRequest;
    #endregion
    /// <summary>
    /// initial setup + subscribes mouse hook events
    /// </summary>
    private ClientController()
    {
      // default position
      m_referencePoint = new Point(250, 250);

      m_mousehook = new MouseHook();
      SetMouseHookCallbacks(m_mousehook);

      if (m_elriLin == null)
      {
        m_elriLin = ElriLin.CreateInstance("particitoo4skype");
      }
    }

    /// <summary>
    /// Singleton property.
    /// </summary>
    /// <value>The instance.</value>
    public static ClientController Instance {
      get {
        return instance;
      }
    }
    private static readonly ClientController instance = new ClientController();

    /// <summary>
    /// Subscribes events from MouseHook.
    /// </summary>
    /// <param name="mh">The source MouseHook.</param>
    private void SetMouseHookCallbacks(MouseHook mh)
    {
      if (mh != null)
      {
        mh.MouseMoveCallback += new MouseHookEventHandler(mousehook_MouseHookCallback);
        mh.MouseButtonUpCallback += new MouseHookEventHandler(mousehook_MouseButtonUpCallback);
        mh.MouseButtonDownCallback += new MouseHookEventHandler(mousehook_MouseButtonDownCallback);
        mh.MouseWheelCallback += new MouseHookEventHandler(mh_MouseWheelCallback);

        mh.OnKeyDown += new KeyboardHookEventHandler(mousehook_OnKeyDown);
        mh.OnKeyUp += new KeyboardHookEventHandler(mousehook_OnKeyUp);
      }
    }

    public void Finalise()
    {
      DisposeMouseHookCallbacks(m_mousehook);
      m_mousehook.DoFilterInput = false;
      m_mousehook.UnHookMouseKeyboard();
    }

    /// <summary>
    /// Unsubscribes events from MouseHook.
    /// </summary>
    /// <param name="mh">The source MouseHook.</param>
    private void DisposeMouseHookCallbacks(MouseHook mh)
    {
      if (mh != null)
      {
        mh.MouseMoveCallback -= new MouseHookEventHandler(mousehook_MouseHookCallback);
        mh.MouseButtonUpCallback -= new MouseHookEventHandler(mousehook_MouseButtonUpCallback);
        mh.MouseButtonDownCallback -= new MouseHookEventHandler(mousehook_MouseButtonDownCallback);
        mh.OnKeyDown -= new KeyboardHookEventHandler(mousehook_OnKeyDown);
        mh.OnKeyUp -= new KeyboardHookEventHandler(mousehook_OnKeyUp);
      }
    }

    #region skype serveice
    /// <summary>
    /// Subscribes events from skype service (ElriLin).
    /// </summary>
    public void SubscribeEvents()
    {
      m_elriLin.OnApplicationConnect += new SkypeEventHandler(m_elriLin_OnApplicationConnect);
      m_elriLin.OnUserLeftServer += new LeaveEventHandler(elriLin_OnUserLeftServer);
      m_elriLin.OnSessionStop += new SkypeEventHandler(m_elriLin_OnSessionStop);
      m_elriLin.OnSessionStart += new SkypeEventHandler(m_elriLin_OnSessionStart);
      m_elriLin.OnSessionFull += new SkypeEventHandler(m_elriLin_OnSessionFull);
      m_elriLin.OnConnectionAcknowledged += new SkypeEventHandler(m_elriLin_OnConnectionAcknowledged);
      m_elriLin.OnUserJoinRequest += new SkypeEventHandler(m_elriLin_OnUserJoinRequest);

      m_elriLin.OnUserRemovedFromSession += new SkypeEventHandler(m_elriLin_OnUserRemovedFromSession);
      m_elriLin.OnStreamDisconnected += new SkypeEventHandler(m_elriLin_OnStreamDisconnected);

      m_elriLin.OnUserListReceived += new SkypeEventHandler(m_elriLin_OnUserListReceived);

      m_elriLin.OnUserPingReceived += new SkypeEventHandler(m_elriLin_OnUserPingReceived);
      m_elriLin.OnUserPongReceived += new SkypeEventHandler(m_elriLin_OnUserPongReceived);

      m_elriLin.OnTextReceived += new SkypeEventHandler(m_elriLin_OnTextReceived);

      m_elriLin.OnUserColorRequest += new SkypeEventHandler(m_elriLin_OnUserColorRequest);
      m_elriLin.OnUserLabelRequest += new SkypeEventHandler(m_elriLin_OnUserLabelRequest);
    }

    private void m_elriLin_OnUserLabelRequest(object sender, SkypeEventArgs e)
    {
      if (OnLabelRequest != null)
      {
        OnLabelRequest(this, e);
      }
    }

    private void m_elriLin_OnUserColorRequest(object sender, SkypeEventArgs e)
    {
      if (OnColorRequest != null)
      {
        OnColorRequest(this, e);
      }
    }

    /// <summary>
    /// Unsubscribes events from skype service (ElriLin).
    /// </summary>
    public void UnSubscribeEvents()
    {
      m_elriLin.OnApplicationConnect -= new SkypeEventHandler(m_elriLin_OnApplicationConnect);
      m_elriLin.OnUserLeftServer -= new LeaveEventHandler(elriLin_OnUserLeftServer);
      m_elriLin.OnSessionStop -= new SkypeEventHandler(m_elriLin_OnSessionStop);
      m_elriLin.OnSessionStart -= new SkypeEventHandler(m_elriLin_OnSessionStart);
      m_elriLin.OnSessionFull -= new SkypeEventHandler(m_elriLin_OnSessionFull);
      m_elriLin.OnConnectionAcknowledged -= new SkypeEventHandler(m_elriLin_OnConnectionAcknowledged);
      m_elriLin.OnUserJoinRequest -= new SkypeEventHandler(m_elriLin_OnUserJoinRequest);

      m_elriLin.OnUserRemovedFromSession -= new SkypeEventHandler(m_elriLin_OnUserRemovedFromSession);
      m_elriLin.OnStreamDisconnected -= new SkypeEventHandler(m_elriLin_OnStreamDisconnected);

      m_elriLin.OnUserListReceived -= new SkypeEventHandler(m_elriLin_OnUserListReceived);

      m_elriLin.OnUserPingReceived -= new SkypeEventHandler(m_elriLin_OnUserPingReceived);
      m_elriLin.OnUserPongReceived -= new SkypeEventHandler(m_elriLin_OnUserPongReceived);

      m_elriLin.OnTextReceived -= new SkypeEventHandler(m_elriLin_OnTextReceived);      

      m_elriLin.OnUserColorRequest -= new SkypeEventHandler(m_elriLin_OnUserColorRequest);
      m_elriLin.OnUserLabelRequest -= new SkypeEventHandler(m_elriLin_OnUserLabelRequest);
    }

    #region skype events callbacks
    private void m_elriLin_OnTextReceived(object sender, SkypeEventArgs e)
    {
      if (OnSessionTopic != null)
      {
        OnSessionTopic(this, e);
      }
    }

    private void m_elriLin_OnUserPongReceived(object sender, SkypeEventArgs e)
    {
      m_PingMachine.UserPong(e.SkypeUser);
    }

    private void m_elriLin_OnUserPingReceived(object sender, SkypeEventArgs e)
    {
      Logger.Log("client: ping received -> sending pong");
      m_elriLin.SendPong(e.SkypeUser);
    }

    /// <summary>
    /// called when user is removed from the session , it will exit remote in order to avoid
    /// flooding the server
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_elriLin_OnUserRemovedFromSession(object sender, SkypeEventArgs e)
    {
      IsUserAtRemote = false;
      ServerRemovedFromSession(e.SkypeUser);
      if (OnUserRemovedFromSession != null)
      {
        OnUserRemovedFromSession(this, e);
      }
    }

    private void m_elriLin_OnUserListReceived(object sender, SkypeEventArgs e)
    {
      if (OnUserlistReceived != null)
      {
        OnUserlistReceived(this, e);
      }
    }

    /// <summary>
    /// Called when stream to remote user has failed.
    /// </summary>
    private void m_elriLin_OnStreamDisconnected(object sender, SkypeEventArgs e)
    {
      IsUserAtRemote = false;
      ServerRemovedFromSession(e.SkypeUser);
      if (OnUserRemovedFromSession != null)
      {
        OnUserRemovedFromSession(this, e);
      }
    }

    /// <summary>
    /// Called when we are removed from the session.
    /// </summary>
    private void ServerRemovedFromSession(SkypeUser serverUser)
    {
      Logger.Log("@ServerRemovedFromSession");
      serverUser.IsConnected = false;
      serverUser.PingReplied = false;
      serverUser.PingSent = false;
      m_PingDestinations.Clear();
    }

    #endregion
    #region user session managment
    public void Connect_Skype(string contact)
    {
      if (!m_elriLin.IsAttached)
      {
        return;
      }

      m_elriLin.ConnectUser(contact);

      // ok, avec une connection
      ReferencePointReset();
      m_connectionId = 0;
    }

    public void DisconnectStream(Melsarex.SkypeUser user)
    {
      m_elriLin.DisconnectStream(user, true);
    }

    private void m_elriLin_OnUserStreamAdded(object sender, SkypeEventArgs e)
    {
    }

    #endregion

#region skype administration
    private int m_connectionId = -1;
    #region member fields
    private MouseHook m_mousehook;
    private ElriLin m_elriLin;
    private PingMachine m_PingMachine;
    private List<SkypeUser> m_PingDestinations = new List<SkypeUser>();
    private SkypeUser ParticitooServer;
    #endregion

    #region connection events callback
    private void m_elriLin_OnUserJoinRequest(object sender, SkypeEventArgs e)
    {
      if (m_PingMachine == null)
      {
        m_PingMachine = new PingMachine(m_PingDestinations);
        m_PingMachine.UserTimedOut += new SkypeEventHandler(m_PingMachine_UserTimedOut);
      }

      m_PingDestinations.Clear();
      m_PingDestinations.Add(e.SkypeUser);

      m_PingMachine.Start();

      e.SkypeUser.IsConnected = true;
      if (OnUserJoinRequest != null)
      {
        OnUserJoinRequest(this, e);
      }
    }
    private void m_elriLin_OnConnectionAcknowledged(object sender, SkypeEventArgs e)
    {
      if (OnConnectionAcknowledged != null)
      {
        OnConnectionAcknowledged(this, e);
      }
    }

    private void m_elriLin_OnSessionStart(object sender, SkypeEventArgs e)
    {
      if (OnSessionStart != null)
      {
        OnSessionStart(this, e);
        m_connectionId = 0;
      }
    }

    private void m_PingMachine_UserTimedOut(object sender, SkypeEventArgs e)
    {
      Logger.Log("timeout for user " + e.SkypeUser.FullName);
      ServerRemovedFromSession(e.SkypeUser);
      m_elriLin_OnSessionStop(this, e);
    }

    private void m_elriLin_OnSessionFull(object sender, SkypeEventArgs e)
    {
      if (OnSessionFull != null)
      {
        OnSessionFull(this, e);
      }
      ServerRemovedFromSession(e.SkypeUser);
    }

    public void StartHooking()
    {
      m_mousehook.HookMouseKeyboard();
    }
    public void StopHooking()
    {
      m_mousehook.UnHookMouseKeyboard();
    }
    /// <summary>
    /// stops all user streams
    /// </summary>
    public void DisconnectAllUserStreams()
    {
      m_elriLin.DisconnectAllUserStreams();
    }
    /// <summary>
    /// handler for any connection leave
    /// </summary>
    private void m_elriLin_OnSessionStop(object sender, SkypeEventArgs e)
    {
      IsUserAtRemote = false;
      if (OnSessionStop != null)
      {
        OnSessionStop(this, e);
      }
      m_connectionId = -1;
      ServerRemovedFromSession(e.SkypeUser);
    }

    private void m_elriLin_OnApplicationConnect(object sender, SkypeEventArgs e)
    {
    }

    #endregion

    #region Teamshare
    private int m_relativeEntryX;

    private void elriLin_OnUserLeftServer(object sender, LeaveEventArgs e)
    {
      Melsarex.Teamshare.Connection.LeaveEventArgs args = new Melsarex.Teamshare.Connection.LeaveEventArgs();
      args.RelativeEntryX = e.RelativeEntry;
      LeaveEvent_Handler(this, args);
    }

    /// <summary>
    /// handles the leave event (when server schreen buound is crossed)
    /// </summary>
    private void LeaveEvent_Handler(object sender, Melsarex.Teamshare.Connection.LeaveEventArgs e)
    {

      m_relativeEntryX = e.RelativeEntryX;

      // first check if user did the jump gesture
      if (this.UseJumpGesture)
      {
        if (m_LocalMouseDy >= this.JumpStrengthThreshold && IsUserAtRemote)
        {
          m_flag_monitoringLeave = true;
          return;
        }
      }
      else
      {
        PositionCursorToExitPoint();
        UserLeftRemote();
      }
    }

    private void PositionCursorToExitPoint()
    {
      int exitX;

      exitX = AppScreenDimensions.X + (m_relativeEntryX * AppScreenDimensions.Width / 100);

      m_referencePoint = new Point(exitX, 10);
      SetRefMousePosition();
    }

    private void UserLeftRemote()
    {
      IsUserAtRemote = false;
      SendUserLeftRemoteEvent();
      if (m_connectionId >= 0)
      {
        Melsarex.Teamshare.Network.Instance.SendUserLeave(m_connectionId);
      }
    }

    private void SendUserLeftRemoteEvent()
    {
      if (OnUserLeftRemote != null)
      {
        EventArgs e = new EventArgs();
        OnUserLeftRemote(this, e);
      }
    }
    private void SendUserEnteredRemoteEvent()
    {
      // first notify delegates
      if (OnUserEnteredRemote != null)
      {
        EventArgs e = new EventArgs();
        OnUserEnteredRemote(this, e);
      }

      // second notify server
      if (m_connectionId >= 0)
      {
        int relativeEntry = (m_LocalMouseXPos - AppScreenDimensions.X) * 100 / AppScreenDimensions.Width;
        m_elriLin.SendUserEnter((int)EkitEnumerations.NETWORK_WARPTYPE.YMIN, relativeEntry, ParticitooServer);
      }
    }
    /// <summary>
    /// handles connection errors
    /// </summary>
    private void OnConnectionError(object sender, Melsarex.Teamshare.Network.ConnectionErrorEventArgs e)
    {
      if (e.Id == m_connectionId)
      {
        m_connectionId = -1;
      }
    }

    private void SetRefMousePosition()
    {
      SetCursorPos(m_referencePoint.X, m_referencePoint.Y);
    }

    #region mouse hook
    [DllImport("user32.dll")]
    private static extern bool SetCursorPos(int X, int Y);

    /// <summary>
    /// if all conditions are met, should user input be sent to the remote?
    /// </summary>
    private bool ShouldSendInput
    {
      get
      {
        return m_connectionId >= 0 && IsUserAtRemote && !m_flag_monitoringLeave;
      }
    }
    /// <summary>
    /// mouse move handler
    /// </summary>
    private void mousehook_MouseHookCallback(object sender, MouseEventArgs e)
    {
      int dx = e.X - m_referencePoint.X;
      int dy = e.Y - m_referencePoint.Y;

      m_LocalMouseDy = dy;
      m_LocalMouseXPos = e.X;

      // first of all, check if connection exists
      if (m_connectionId < 0)
      {
        // no connection
        return;
      }

      if (IsUserAtRemote)
      {
        if (m_flag_monitoringLeave)
        {
          PositionCursorToExitPoint();
          if (Math.Abs(dx) <= WARPING_BREAK_THRESHOLD 
           && Math.Abs(dy) <= WARPING_BREAK_THRESHOLD)
          {
            m_flag_monitoringLeave = false;
            UserLeftRemote();
          }
          return;
        }
      }
      else
      {
        Screen warpScreen = Screen.FromPoint(new Point(e.X, e.Y));

        if (e.Y < warpScreen.Bounds.Y) // subtract the height of the screen
        {
          // notify that the user entered
          SendUserEnteredRemoteEvent();

          // Reposition cursor to center;
          SetRefMousePosition();
          m_discard_initial_high_deltas = true;
          IsUserAtRemote = true;
        }
      }

      // mouse is moved, send the events on the network
      if (ShouldSendInput)
      {
        // discard high deltas
        if (m_discard_initial_high_deltas)
        {
          Melsarex.Logger.Log("discarding high deltas");
          SetRefMousePosition();
          if (Math.Abs(dx) <= WARPING_BREAK_THRESHOLD && Math.Abs(dy) <= WARPING_BREAK_THRESHOLD)
          {
            m_discard_initial_high_deltas = false;
          }
        }
        else
        {
          // so, send normally  
          if (dx == 0 && dy == 0)
          {
            // no need to warp if the delta is 0
            return;
          }

          // movement detected, update reference point
          SetRefMousePosition();

          if (m_connectionId >= 0)
          {
            m_elriLin.SendMouseMoveRelative(dx, dy, ParticitooServer);
          }
        }
      }
    }

    /// <summary>
    /// mouse button down handler
    /// </summary>
    private void mousehook_MouseButtonDownCallback(object sender, MouseEventArgs e)
    {
      if (ShouldSendInput)
      {
        switch (e.Button)
        {
          case MouseButtons.Left:
            m_elriLin.SendButtonStatus(0, 1, ParticitooServer);
            break;
          case MouseButtons.Right:
            m_elriLin.SendButtonStatus(1, 1, ParticitooServer);
            break;
          case MouseButtons.Middle:
            m_elriLin.SendButtonStatus(2, 1, ParticitooServer);
            break;
          default:
            break;
        }
      }
    }
    /// <summary>
    /// mouse button up handler
    /// </summary>
    private void mousehook_MouseButtonUpCallback(object sender, MouseEventArgs e)
    {
      if (ShouldSendInput)
      {
        switch (e.Button)
        {
          case MouseButtons.Left:
            m_elriLin.SendButtonStatus(0, 0, ParticitooServer);
            break;
          case MouseButtons.Right:
            m_elriLin.SendButtonStatus(1, 0, ParticitooServer);
            break;
          case MouseButtons.Middle:
            m_elriLin.SendButtonStatus(2, 0, ParticitooServer);
            break;
           default:
             break;
        }
      }
    }

    /// <summary>
    /// mouse wheel handler
    /// </summary>
    private void mh_MouseWheelCallback(object sender, MouseEventArgs e)
    {
      if (ShouldSendInput)
      {
        m_elriLin.SendMouseWheel(e.Delta, ParticitooServer);
      }
    }


    /// <summary>
    /// keyboard button up handler
    /// </summary>
    private void mousehook_OnKeyUp(object sender, KeyboardEventArgs e)
    {
      if (ShouldSendInput)
      {
        m_elriLin.SendKeboard(e.VKEY, e.SCAN, e.IsKeyDown ? 1 : 0, ParticitooServer);
      }
    }

    /// <summary>
    /// keyboard button down handler
    /// </summary>
    private void mousehook_OnKeyDown(object sender, KeyboardEventArgs e)
    {
      if (ShouldSendInput)
      {
        if (e.VKEY == (int)Keys.Escape)
        {
          UserLeftRemote();
        }
        else
        {
          m_elriLin.SendKeboard(e.VKEY, e.SCAN, e.IsKeyDown ? 1 : 0, ParticitooServer);
        }
      }
    }

    #endregion
    #endregion
    #endregion
    #endregion
    #region skype protocol

    /// <summary>
    /// called by ClientController when server issues an accept
    /// </summary>
    public void SendJoinAcknowledged(SkypeUser to)
    {
      if (m_elriLin == null)
      {
        return;
      }
      m_elriLin.SendJoinAcknowledged(to);
      ParticitooServer = to;
    }

    public void SendJoinDenied(SkypeUser to)
    {
      if (m_elriLin == null)
      {
        return;
      }

      if (to == null)
      {
        return;
      }

      m_elriLin.SendJoinDenied(to);
    }

    public void SendJoinLeave(SkypeUser to)
    {
      if (m_elriLin == null)
      {
        return;
      }
      if (to == null)
      {
        return;
      }
      m_elriLin.SendJoinLeave(to);
    }

    public void SetUserLabel(string label)
    {
      if (m_elriLin == null)
      {
        return;
      }
      m_elriLin.SendUserLabelChange(label, ParticitooServer);
    }

    public void SetUserColor(System.Drawing.Color c)
    {
      if (m_elriLin == null)
      {
        return;
      }
      m_elriLin.SendUserColorChange(c, ParticitooServer);
    }

    #endregion

  }
}
