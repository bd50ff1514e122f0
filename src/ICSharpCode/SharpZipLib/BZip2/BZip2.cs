/*
 * Runs a whole stream through BZip2InputStream or BZip2OutputStream, copying in 4096-byte chunks
 * with StreamUtils.Copy. isStreamOwner makes the BZip2 wrapper close its wrapped stream, and the
 * finally block then closes the other stream too.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.BZip2 {
    public static class BZip2 {
        public static void Decompress( Stream inStream, Stream outStream, bool isStreamOwner )
		{
			if ( inStream == null || outStream == null ) {
				throw new Exception( "Null Stream" );
			}
			
			try {
				// With isStreamOwner true, disposing the wrapper also closes inStream, so both
				// streams end up closed.
				using ( BZip2InputStream bzipInput = new BZip2InputStream( inStream ) ) {
				bzipInput.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy( bzipInput, outStream, new byte[ 4096 ] );
				}
			}
			finally {
				if ( isStreamOwner ) {
				outStream.Close();
			}
		}
		}

		public static void Compress(Stream inStream, Stream outStream, bool isStreamOwner, int level)
		{
			if ( inStream == null || outStream == null ) {
				throw new Exception( "Null Stream" );
			}
			
			try {
				// Disposing the output wrapper writes the final compressed data before the finally
				// block runs.
				using ( BZip2OutputStream bzipOutput = new BZip2OutputStream( outStream, level ) ) {
				bzipOutput.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy( inStream, bzipOutput, new byte[ 4096 ] );
				}
			}
			finally {
				if ( isStreamOwner ) {
					inStream.Close();
				}
			}
		}
    }
}
