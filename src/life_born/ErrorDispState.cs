/*
 * Game state that shows one OK dialog for an error message. CreateDialog builds the dialog from
 * CommonMessageData text. Update drives the dialog and disposes it once it is answered, and Draw
 * renders only while a dialog exists. CommonMessageData loads a per-language XML list of
 * id/message pairs into a dictionary and reloads it when the language string changes.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

using Game.Framework;
using Prj;
namespace life_born {
	public class ErrorDispState  : GameState<GameStateType>
	{
		SpriteBatch m_spriteBatch;
		MenuDialogOk m_errDialog;
		public ErrorDispState( GameFrameworkApp game) : base( game){
			m_spriteBatch = new SpriteBatch( Graphics, 64);
		}
		public override void Shutdown()
		{
			m_spriteBatch.Dispose();
			m_spriteBatch = null;
		}
		public override void OnEnter(GameStateType prevState)
		{
		}
		public override void OnExit(GameStateType nextState){
		}
		public override void Update( float delta)
		{
			// True from CreateDialog until the dialog has been answered.
			if( ErrorExists()){
				m_errDialog.Update( delta);
				// Decided is set by the OK button's coroutine one frame after the press. Disposing
				// here makes ErrorExists false again.
				if( m_errDialog.Decided != MenuDialog.RetState.NONE){
					m_errDialog.Dispose();
					m_errDialog = null;
				}
			}
		}
		public override void DrawPre()
		{
		}
		public override void Draw()
		{
			if( m_spriteBatch != null && m_errDialog != null){
				m_spriteBatch.ClearSprite();
				m_errDialog.Draw( m_spriteBatch);
				m_spriteBatch.Draw();
			}
		}
		public bool ErrorExists()
		{
			return !(m_errDialog == null);
		}
		public void CreateDialog( CommonMessageData.MessageType type)
		{
			var txt = CommonMessageData.Get( type);
			
			// Passing this state lets the dialog's coroutine run on it.
			m_errDialog = new MenuDialogOk( Framework, this, txt);
			m_errDialog.Start();
		}
	}
	public static class CommonMessageData {
		public enum MessageType {
			SAVE_ERROR,
			LOAD_ERROR,
			ERASE_SAVE,
			DELETE_COMPLETE,
		}
		public struct MessageData {
			public CommonMessageData.MessageType id;
			public string Message;
		}

		static Dictionary<MessageType, MessageData> MsgList;
		static string m_lang;

		public static void LoadData()
		{
			m_lang = LanguageHelper.GetLanguageString();

			// The language string is appended to the base name before the extension.
			string fname = "/Application/content/data/common_message" + m_lang;
			fname += ".xml";

			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List < MessageData >));
			List<MessageData> table = null;
			using ( System.IO.TextReader reader = new System.IO.StreamReader(fname) ) {
				table = serializer.Deserialize(reader) as  List<MessageData> ;
			}
			MsgList = new Dictionary<MessageType, MessageData>();
			foreach( var m in table){
				// Dictionary.Add throws if the file lists the same id twice.
				MsgList.Add( m.id, m);
			}

		}

		public static string Get( MessageType type)
		{
			// Reloads whenever the language differs from the last one loaded. This includes the
			// first call, while m_lang is still null, if the language string is non-null.
			if( m_lang != LanguageHelper.GetLanguageString())
			{
				LoadData();
			}
			// An id missing from the file yields an empty string.
			string ret = "";
			MessageData data;
			if( MsgList.TryGetValue(type, out data )){
				ret = data.Message;
			}
			return ret;
		}

	}
}
