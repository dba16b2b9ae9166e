/*
 * Rewrites a PDF in place: one method stamps a half-transparent red line of text onto every page,
 * the other appends the files found under an attachment folder. Both write to a sibling file named
 * by swapping the input path's last four characters for "1.pdf", then delete the input and move
 * the sibling into its place. The merge converts Word, Excel, text, HTML and image attachments to
 * a temporary PDF beside each source file, merges it, and deletes the source and the temporary
 * copy. Failures are logged with a distinct tag and processing continues.
 */
using System;
using System.IO;
using System.Text;
using AppKit;
using Foundation;
using iText.IO.Font;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout;
using iText.Layout.Element;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using Syncfusion.XlsIORenderer;
using PdfDocument = Syncfusion.Pdf.PdfDocument;

namespace EvernoteConverter
{
	public partial class ViewController : NSViewController
	{
		#region Public methods
		/// <summary>
		/// Expects a path ending in a four-character extension: "/x/note.pdf" is written to
		/// "/x/note1.pdf" and then moved back over "/x/note.pdf". The reader and writer share one
		/// document, so pages are copied to the new file as they are stamped.
		/// </summary>
		public void WaterMarkPdf(string strFile)
		{
			String strFile1 = strFile.Remove(strFile.Length - 4);
			strFile1 += "1.pdf";

			PdfReader pdfReader = new PdfReader(strFile);
			PdfWriter pdfWriter = new PdfWriter(strFile1);
			iText.Kernel.Pdf.PdfDocument pdfDocument = new iText.Kernel.Pdf.PdfDocument(pdfReader, pdfWriter);

			PdfCanvas canvas = new PdfCanvas(pdfDocument.GetFirstPage().NewContentStreamBefore(), new PdfResources(), pdfDocument);
			PdfFont font = PdfFontFactory.CreateFont(FontProgramFactory.CreateFont("Helvetica"));
			String inputtext = "www.talsatix.com";
			// iText numbers pages from 1, so the loop runs from 1 to n inclusive.
			int n = pdfDocument.GetNumberOfPages();
			for (int i = 1; i <= n; i++)
			{
				// A canvas built on the page draws after the page's existing content, so the text
				// lies on top of it.
				PdfCanvas canvas1 = new PdfCanvas(pdfDocument.GetPage(i));
				canvas1.SetFillColor(ColorConstants.RED);
				Paragraph ph = new Paragraph(inputtext).SetFont(font).SetFontSize(30);
				// The 0.5 fill opacity is set between SaveState and RestoreState so it is dropped
				// again after the text is drawn.
				canvas1.SaveState();
				PdfExtGState gs1 = new PdfExtGState();
				gs1.SetFillOpacity(0.5f);
				canvas1.SetExtGState(gs1);
				// The layout canvas takes the document's default page size rather than each page's
				// own size, and the text is centred horizontally with its top at (297, 450)
				// points, unrotated.
				new Canvas(canvas1, pdfDocument.GetDefaultPageSize()).
					ShowTextAligned(ph, (float)297, (float)450, 1, iText.Layout.Properties.TextAlignment.CENTER, iText.Layout.Properties.VerticalAlignment.TOP, 0);
				canvas1.RestoreState();
			}
			// Close finishes writing the new file and releases the input; the delete and move
			// below need both files closed.
			pdfDocument.Close();
			File.Delete(strFile);
			// Once the move succeeds strFile1 no longer exists; File.Delete on a missing path does
			// not throw.
			File.Move(strFile1, strFile);
			File.Delete(strFile1);
		}
		#endregion
		/// <summary>
		/// Appends every supported file found under strAttPath, searched recursively and in
		/// enumeration order, to the PDF at strActualPDFName. It returns 0 on every path, and
		/// exceptions are logged rather than thrown.
		/// </summary>
		public int Seven(String strActualPDFName, String strAttPath)
		{
			String strActPdfName1 = strActualPDFName.Remove(strActualPDFName.Length - 4);
			strActPdfName1 += "1.pdf";
			try
			{
				PdfDocument document = new PdfDocument();
				// Each merged stream stays open until the merged document is saved below: this one
				// to the end of the block, the attachments' until the document's Close.
				using FileStream fileStreamActual = new FileStream(strActualPDFName, FileMode.Open, FileAccess.Read);
				PdfDocumentBase.Merge(document, fileStreamActual);
				foreach (var file in Directory.EnumerateFiles(strAttPath, "*.*", SearchOption.AllDirectories))
				{
					// The match is case-sensitive and applies to the full path, folder names
					// included; such files are skipped and left on disk.
					if (file.IndexOf("Temp", 0) == -1)
					{
						// The extension tests form an else-if chain, so the first match wins, and
						// files with no listed extension are left untouched.
						if (file.EndsWith(".doc", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".docx", StringComparison.CurrentCultureIgnoreCase))
						{
							try
							{
								//Convert word document to PDF.
								using DocIORenderer docIORenderer = new DocIORenderer();
								using FileStream fileStreamWord = new FileStream(file, FileMode.Open, FileAccess.Read);
								using WordDocument doc = new WordDocument(fileStreamWord, Syncfusion.DocIO.FormatType.Word2013);
								PdfDocument pdfDocument = docIORenderer.ConvertToPDF(doc);
								// CreateNew throws if a file with this name already exists, which
								// sends the attachment to the Aspose fallback. What is open here is
								// released before the fallback runs.
								using FileStream fileStream = new FileStream(file + ".pdf", FileMode.CreateNew, FileAccess.Write);
								pdfDocument.Save(fileStream);
								//Close the instance of document objects
								pdfDocument.Close();
								// The write stream has to be closed before the same path is
								// reopened for reading in the next step.
								docIORenderer.Dispose();
								doc.Dispose();
								fileStreamWord.Close();
								fileStream.Close();
								// This stream is not disposed here; DisposeOnClose hands it to the
								// merged document, which closes it when the document is closed.
								FileStream fileStream1 = new FileStream(file + ".pdf", FileMode.Open, FileAccess.Read);
								PdfDocumentBase.Merge(document, fileStream1);
								document.DisposeOnClose(fileStream1);
								// The source is deleted only after its PDF has been merged.
								// Removing the temporary copy sits in its own try, so a failure
								// there is logged without undoing the merge.
								File.Delete(file);
								try
								{
									File.Delete(file + ".pdf");
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TPR79");
								}
							}
							catch (Exception ex1)
							{
								// This is reached by any exception in the Syncfusion path,
								// including CreateNew finding an existing file.
								try
								{
									string error = string.Format("{0} exception caught", ex1);
									Log.WriteErrorLog(" " + error + " in VC.TPR7901");
									//Load the Word document
									Aspose.Words.Loading.LoadOptions lo = new Aspose.Words.Loading.LoadOptions();
									using FileStream fileStreamWord = new FileStream(file, FileMode.Open, FileAccess.Read);
									Aspose.Words.Document doc = new Aspose.Words.Document(fileStreamWord, lo);

									//Convert the Word document to PDF
									doc.Save(file + ".pdf", Aspose.Words.SaveFormat.Pdf);
									FileStream fileStream1 = new FileStream(file + ".pdf", FileMode.Open, FileAccess.Read);
									PdfDocumentBase.Merge(document, fileStream1);
									document.DisposeOnClose(fileStream1);
									File.Delete(file);
									try
									{
										File.Delete(file + ".pdf");
									}
									catch (Exception ex)
									{
										string error1 = string.Format("{0} exception caught", ex);
										Log.WriteErrorLog(" " + error1 + " in VC.TPR7902");
									}
								}
								catch (Exception ex2)
								{
									string error1 = string.Format("{0} exception caught", ex2);
									Log.WriteErrorLog(" " + error1 + " in VC.TPR7903");
								}
							}
						}
						else if (file.EndsWith(".xls", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".xlsx", StringComparison.CurrentCultureIgnoreCase))
						{
							try
							{
								XlsIORenderer xlsIORenderer = new XlsIORenderer();
								using FileStream fileStreamWord = new FileStream(file, FileMode.Open, FileAccess.Read);
								PdfDocument pdfDocument = xlsIORenderer.ConvertToPDF(fileStreamWord);
								// Unlike Word files, a failure here has no fallback: the outer
								// catch logs it and the attachment stays on disk.
								FileStream fileStream = new FileStream(file + ".pdf", FileMode.CreateNew, FileAccess.Write);
								pdfDocument.Save(fileStream);

								//Close the instance of document objects
								pdfDocument.Close();
								fileStreamWord.Close();
								fileStream.Close();

								FileStream fileStream1 = new FileStream(file + ".pdf", FileMode.Open, FileAccess.Read);
								PdfDocumentBase.Merge(document, fileStream1);
								document.DisposeOnClose(fileStream1);
								File.Delete(file);
								try
								{
									File.Delete(file + ".pdf");
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TPR7904");
								}
							}
							catch (Exception ex)
							{
								string error = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + error + " in VC.TPR7905");
							}
						}
						else if (file.EndsWith(".txt", StringComparison.CurrentCultureIgnoreCase))
						{
							try
							{
								//Load the text document
								Aspose.Words.Loading.LoadOptions lo = new Aspose.Words.Loading.LoadOptions();
								using FileStream fileStreamWord = new FileStream(file, FileMode.Open, FileAccess.Read);
								Aspose.Words.Document doc = new Aspose.Words.Document(fileStreamWord, lo);

								//Convert the text document to PDF
								doc.Save(file + ".pdf", Aspose.Words.SaveFormat.Pdf);

								FileStream fileStream1 = new FileStream(file + ".pdf", FileMode.Open, FileAccess.Read);
								PdfDocumentBase.Merge(document, fileStream1);
								document.DisposeOnClose(fileStream1);
								File.Delete(file);
								try
								{
									File.Delete(file + ".pdf");
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TPR7908");
								}
							}
							catch (Exception ex)
							{
								string error = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + error + " in VC.TPR7909");
							}
						}
						else if (file.EndsWith(".html", StringComparison.CurrentCultureIgnoreCase))
						{
							try
							{
								// The file's bytes are decoded as UTF-8 whatever encoding the HTML
								// declares.
								byte[] fileContents = System.IO.File.ReadAllBytes(file);
								string strResult = Encoding.UTF8.GetString(fileContents);
								try
								{
									MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(strResult));
									var writer = new StreamWriter(memoryStream);
									writer.Write(strResult);
									writer.Flush();
									//Load the desired HTML document
									Aspose.Words.Loading.LoadOptions lo = new Aspose.Words.Loading.LoadOptions() { Encoding = System.Text.Encoding.UTF8 };
									Aspose.Words.Document doc = new Aspose.Words.Document(memoryStream, lo);

									//Convert the HTML document to PDF
									doc.Save(file + ".pdf", Aspose.Words.SaveFormat.Pdf);
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TP800123");
								}
								FileStream fileStream1 = new FileStream(file + ".pdf", FileMode.Open, FileAccess.Read);
								PdfDocumentBase.Merge(document, fileStream1);
								document.DisposeOnClose(fileStream1);
								File.Delete(file);
								try
								{
									File.Delete(file + ".pdf");
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TPR7910");
								}
							}
							catch (Exception ex)
							{
								string error = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + error + " in VC.TPR7911");
							}
						}
						else if (file.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase)
								 || file.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase)
								 || file.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase)
								 || file.EndsWith(".tiff", StringComparison.CurrentCultureIgnoreCase)
								 || file.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase))
						{
							// Only these five extensions are matched. Each image goes into a new
							// blank document, which is saved as a single PDF.
							try
							{
								try
								{
									//Load the desired image file
									Aspose.Words.Document doc = new Aspose.Words.Document();
									Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);
									builder.InsertImage(file);

									//Convert the image file to PDF document
									doc.Save(file + ".pdf", Aspose.Words.SaveFormat.Pdf);
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TP800124");
								}
								// As with HTML, a failed conversion is caught above and the
								// missing .pdf then fails here, which keeps the image file.
								FileStream fileStream1 = new FileStream(file + ".pdf", FileMode.Open, FileAccess.Read);
								PdfDocumentBase.Merge(document, fileStream1);
								document.DisposeOnClose(fileStream1);
								File.Delete(file);
								try
								{
									File.Delete(file + ".pdf");
								}
								catch (Exception ex)
								{
									string error = string.Format("{0} exception caught", ex);
									Log.WriteErrorLog(" " + error + " in VC.TPR79");
								}
							}
							catch (Exception ex)
							{
								string error = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + error + " in VC.TPR7913");
							}
						}
						else if (file.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
						{
							// Existing PDFs are merged directly from the source file, with no
							// temporary copy.
							try
							{
								// The source is deleted right after merging while this stream
								// stays open until the merged document is closed.
								FileStream fileStream1 = new FileStream(file, FileMode.Open, FileAccess.Read);
								PdfDocumentBase.Merge(document, fileStream1);
								document.DisposeOnClose(fileStream1);
								File.Delete(file);
							}
							catch (Exception ex)
							{
								string error = string.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + error + " in VC.TPR7914");
							}
						}
					}
				}
				// A leftover file from an earlier run would make the CreateNew below throw, so it
				// is removed first.
				if (File.Exists(strActPdfName1))
				{
					File.Delete(strActPdfName1);
				}
				using FileStream fileStreamMerged = new FileStream(strActPdfName1, FileMode.CreateNew, FileAccess.Write);
				document.Save(fileStreamMerged);
				// Closing the merged document also disposes every attachment stream registered
				// with DisposeOnClose.
				document.Close();
				fileStreamMerged.Close();
				document = null;
				// The merged file then replaces the original under the original name.
				if (File.Exists(strActualPDFName))
				{
					File.Delete(strActualPDFName);
				}
				File.Move(strActPdfName1, strActualPDFName);
				File.Delete(strActPdfName1);
			}
			catch (Exception ex)
			{
				// Any failure outside the per-file handlers, such as opening the main PDF or
				// saving the result, ends up here, and the method still returns 0.
				string error = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + error + " in VC.Thread26");
			}
			return 0;
		}

	}
}
