using System;

namespace weltarel.Michigan.Jlc.Pipe
{
	/// <summary>
	/// パイプ処理の結果。失敗時はエラーコード(ErrorCode の値)と内容を持つ
	/// </summary>
	public class PipeResult
	{
		public bool			Result		= true;
		public int			ErrCode		= ErrorCode.Success;
		public string		Message		= string.Empty;

		public PipeResult SetError(int nCode, string sMessage)
		{
			this.Result = false;
			this.ErrCode = nCode;
			this.Message = sMessage;
			return this;
		}

		public PipeResult SetError(int nCode, Exception ex)
		{
			return SetError(nCode, ex.Message);
		}
	}
}
