using System.IO;

static class PayloadResource
{
 // The project zips the payload at build time and embeds it under this name.
 public static Stream Open(){ var s=typeof(PayloadResource).Assembly.GetManifestResourceStream("payload.zip"); if(s==null)throw new FileNotFoundException("payload.zip");return s; }
}
