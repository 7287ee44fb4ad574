// Stand-in for the game's chat (Assembly-CSharp): prints and keeps chat lines and game logic messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The chat window's parts, shared by the local player's chat.</summary>
public class ChatBehaviourAssets : MonoBehaviour
{
    public static ChatBehaviourAssets _current;
    public InputField _chatInput;

    private void Awake() => _current = this;
}

public class ChatBehaviour : NetworkBehaviour
{
    public enum ChatChannel { GLOBAL }

    public static ChatBehaviour _current;
    /// <summary>Every chat line and game logic message shown, oldest first.</summary>
    public static readonly List<string> _messageLog = new();

    public Player _player;
    public ChatBehaviourAssets _chatAssets;
    public ChatChannel _setChatChannel;
    public bool _focusedInChat;
    public float _inputBuffer;
    public AudioSource aSrc;
    public AudioClip _focusInputSfx;
    public GameObject _chatBubbleObject;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _chatAssets = ChatBehaviourAssets._current;
        if (isLocalPlayer) _current = this;
    }

    private void Update()
    {
        if (_inputBuffer > 0f) _inputBuffer = Mathf.Max(0f, _inputBuffer - Time.deltaTime);
    }

    /// <summary>What pressing Enter on a typed line does.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Send_ChatMessage(string _message)
    {
        _focusedInChat = false;
        if (_chatAssets) _chatAssets._chatInput.text = "";
        if (string.IsNullOrWhiteSpace(_message)) return;
        Cmd_SendChatMessage(_message, _setChatChannel);
    }

    public void Cmd_SendChatMessage(string _message, ChatChannel _chatChannel)
    {
        if (_chatBubbleObject) _chatBubbleObject.SetActive(true);
        New_ChatMessage($"{_player._nickname}: {_message}");
    }

    public void New_ChatMessage(string _message) => Show("[Chat] " + _message);

    public void Init_GameLogicMessage(string _message) => Show("[GameLogic] " + _message);

    public void Target_GameLogicMessage(string _message) => Init_GameLogicMessage(_message);

    public void Client_RecieveTriggerMessage(string _message) => Init_GameLogicMessage(_message);

    private static void Show(string line)
    {
        _messageLog.Add(line);
        Console.WriteLine(line);
    }
}
